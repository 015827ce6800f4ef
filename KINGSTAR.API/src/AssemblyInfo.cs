using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;


// LIBRARIES - INFORMATION

        [assembly:AssemblyTitle("KINGSTAR.API")]
        [assembly:AssemblyDescription("KINGSTAR API Library")]
        [assembly:AssemblyCompany("Example Motion Works")]
        [assembly:AssemblyProduct("KINGSTAR")]
        [assembly:AssemblyCopyright("Copyright © 2025 Example Motion Works inc.")]
        [assembly:AssemblyTrademark("")]
        [assembly:AssemblyCulture("")]

// This sets the default COM visibility of types in the assembly to invisible.
// If you need to expose a type to COM, use [ComVisible(true)] on that type.
[assembly: ComVisible(false)]

// The following GUID is for the ID of the typelib if this project is exposed to COM
[assembly: Guid("E912E2BE-22AF-47DC-99E6-E6B8B9405167")]

[assembly: AssemblyVersion ("4.5.5.5326")]
[assembly: AssemblyFileVersion ("4.5.5.5326")]
