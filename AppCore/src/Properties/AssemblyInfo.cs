using System.Windows;

// The default styles of AppCore's controls stand in this assembly's theme dictionary, Themes/Generic.xaml (no
// theme-specific dictionaries): WPF's theme lookup serves it for each type whose DefaultStyleKey names that type.
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]
