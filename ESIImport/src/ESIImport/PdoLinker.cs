/*
 * Connects each KSPdo to the ESI PdoType with the same index. ESI PDOs are first keyed by index,
 * keeping the first one when an index repeats. Every KS PDO is then looked up and assigned, and a
 * KS PDO with no matching ESI index throws.
 */
using ESIParser;
using System;
using System.Collections.Generic;

namespace ESIImport
{
    public static class PdoLinker
    {
        internal static void LinkEsiPdoToKsPdo(IEnumerable<PdoType> esiPdos, IEnumerable<KSPdo> ksPdos)
        {
            var esiIndexToPdo = new Dictionary<uint, PdoType>();

            foreach (var esi in esiPdos)
            {
                if (!esiIndexToPdo.ContainsKey(esi.Index.Index))
                {
                    esiIndexToPdo.Add(esi.Index.Index, esi);
                }
            }

            foreach (var ks in ksPdos)
            {
                if (!esiIndexToPdo.ContainsKey(ks.Index))
                {
                    throw new Exception("No corresponding ESI PDO for KSPdo " + ks.IndexText);
                }

                ks.EsiPdo = esiIndexToPdo[ks.Index];
            }
        }
    }
}
