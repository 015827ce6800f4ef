using RennoLix.KINGSTAR.AppCore;
using System.Collections.Generic;

namespace ESIImport
{
    /// <summary>
    /// A contract to view text settings
    /// </summary>
    public interface ITextSettingsOwner
    {
        /// <summary>
        /// Text settings this owner exposes for viewing.
        /// </summary>
        IEnumerable<ITextSetting> Settings { get; }
    }
}
