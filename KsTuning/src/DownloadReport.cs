/*
 * Collects error messages from one download; empty means none.
 */
using System.Collections.Generic;

namespace KsTuning
{
    public class DownloadReport
    {
        public List<string> Errors { get; set; } = new List<string>();
    }
}
