/*
 * Wraps motion, logging, access-mode and language enum values in BindingItem objects for selection
 * lists. Text mostly comes from the ToTranslation extensions in TranslationHelper, and Value keeps
 * the original enum so a chosen item maps straight back to it. The profile-type, access-mode and
 * log-data-type items also get a ToolTip.
 */
using RennoLix.KINGSTAR.Base;
using KsLanguage;

namespace RennoLix.KINGSTAR.AppCore
{
    public static class EnumBindingHelper
    {
        public static BindingItem ToBindingItem(this KsLogVariable value)
        {
            // ToTranslation runs once, while the item is built, so Text holds the string that LAN
            // returned at that moment.
            return new BindingItem { Text = value.ToTranslation(), Value = value };
        }

        public static BindingItem ToBindingItem(this KsLogDataType value)
        {
            // KsLogDataType is first converted with ToDataType. Both Text and ToolTip then come
            // from that converted value rather than from TranslationHelper, while Value still
            // holds the original KsLogDataType.
            var dataType = value.ToDataType();
            return new BindingItem
            {
                Text = dataType.ToString(),
                Value = value,
                ToolTip = dataType.GetTooltip(),
            };
        }

        public static BindingItem ToBindingItem(this McHomingMode value)
        {
            return new BindingItem { Text = value.ToTranslation(), Value = value };
        }

        public static BindingItem ToBindingItem(this McDirection value)
        {
            return new BindingItem { Text = value.ToTranslation(), Value = value };
        }

        public static BindingItem ToBindingItem(this McProfileType value)
        {
            // Text and ToolTip come from two parallel switches in TranslationHelper, so a
            // McProfileType member gets localized strings in both places only if each switch has a
            // case for it.
            return new BindingItem
            {
                Text = value.ToTranslation(),
                Value = value,
                ToolTip = value.ToTranslatedToolTip()
            };
        }

        public static BindingItem ToBindingItem(this KsAccessMode value)
        {
            // As with McProfileType, the label and the tooltip are looked up in separate switches
            // that list the same seven access modes.
            return new BindingItem
            {
                Text = value.ToTranslation(),
                Value = value,
                ToolTip = value.ToTranslatedToolTip(),
            };
        }

        public static BindingItem ToBindingItem(this LanManager.SupportedLanguages value)
        {
            // No ToolTip is set, so language items show only the text that TranslationHelper
            // returns for en_us, zh_tw or zh_cn.
            return new BindingItem { Text = value.ToTranslation(), Value = value };
        }

    }
}
