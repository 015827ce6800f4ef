using System.Collections.Generic;
using System.Linq;
using RennoLix.KINGSTAR.AppCore;

namespace ESIImport
{
    public static class TextSettingsOwnerHelper
    {
        /// <summary>
        /// The text settings the owner holds in its public properties, read once; a property still
        /// null at the time is left out.
        /// </summary>
        public static IEnumerable<ITextSetting> GetSettings(this ITextSettingsOwner owner)
        {
            return owner.GetType().GetProperties()
                .Where(p => typeof(ITextSetting).IsAssignableFrom(p.PropertyType) && p.GetIndexParameters().Length == 0)
                .Select(p => (ITextSetting)p.GetValue(owner))
                .Where(setting => setting != null)
                .ToList();
        }
    }
}
