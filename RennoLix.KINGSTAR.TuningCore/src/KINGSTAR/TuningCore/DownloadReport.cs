/*
 * Collects error texts from a download; an empty list means success.
 */
using System.Collections.Generic;

namespace RennoLix.KINGSTAR.TuningCore
{
    public class DownloadReport
    {
        public List<string> Errors { get; set; } = new List<string>();
    }
}
