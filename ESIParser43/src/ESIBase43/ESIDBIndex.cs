/*
 * Holds the version number of the ESI database index.
 */
using System;

namespace ESIBase43
{
    public class ESIDBIndex
    {
        public decimal Version { get; set; }
    }
}
