/*
 * Builds, once and on first use, a lookup from EtherCAT data type index to EsiBaseType, based on
 * the EtherCatTypeIndexAttribute placed on enum members. SdoInfoReader uses it to name the data
 * type of each dictionary entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using ESIBase;

namespace RennoLix.KINGSTAR.TuningCore
{
    public static class EtherCatTypeMapper
    {
        private static readonly Lazy<Dictionary<int, EsiBaseType>> _typeMap =
            new Lazy<Dictionary<int, EsiBaseType>>(() => CreateMap());

        public static Dictionary<int, EsiBaseType> GetEtherCatBaseTypeMap()
        {
            // Every call returns the same dictionary instance.
            return _typeMap.Value;
        }

        private static Dictionary<int, EsiBaseType> CreateMap()
        {
            Type enumType = typeof(EsiBaseType);
            // Members without the attribute are dropped; when two members carry the same index,
            // GroupBy keeps the one that comes first in Enum.GetValues order, so ToDictionary
            // never sees a duplicate key.
            return Enum.GetValues(enumType)
                       .Cast<EsiBaseType>()
                       .Select(t => new
                       {
                           Type = t,
                           Attribute = enumType
                               .GetField(t.ToString())
                               .GetCustomAttribute<EtherCatTypeIndexAttribute>()
                       })
                       .Where(x => x.Attribute != null)
                       .GroupBy(x => x.Attribute.Index)
                       .ToDictionary(
                           g => (int)g.Key,
                           g => g.First().Type
                       );
        }
    }
}
