/*
 * Exposes recommended NICs as a dictionary from string keys to NicId values.
 */
using System.Collections.Generic;

namespace RennoLix.KINGSTAR.RuntimeSettings
{
    public interface IKsRecommendedNics
    {
        Dictionary<string, NicId> RecommendedNics { get; }
    }
}
