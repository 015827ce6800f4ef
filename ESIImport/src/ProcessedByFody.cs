using System.CodeDom.Compiler;
using System.Diagnostics;

[GeneratedCode("PropertyChanged.Fody", "3.1.3.0"), DebuggerNonUserCode]
internal static class PropertyChangedEventArgsCache {

    internal static readonly System.ComponentModel.PropertyChangedEventArgs AccessMode = new System.ComponentModel.PropertyChangedEventArgs(nameof(AccessMode));
    internal static readonly System.ComponentModel.PropertyChangedEventArgs DeviceImage = new System.ComponentModel.PropertyChangedEventArgs(nameof(DeviceImage));
    internal static readonly System.ComponentModel.PropertyChangedEventArgs DeviceName = new System.ComponentModel.PropertyChangedEventArgs(nameof(DeviceName));
    internal static readonly System.ComponentModel.PropertyChangedEventArgs Dirty = new System.ComponentModel.PropertyChangedEventArgs(nameof(Dirty));
    internal static readonly System.ComponentModel.PropertyChangedEventArgs DisplayName = new System.ComponentModel.PropertyChangedEventArgs(nameof(DisplayName));
    internal static readonly System.ComponentModel.PropertyChangedEventArgs DontPromptForOverwrite = new System.ComponentModel.PropertyChangedEventArgs(nameof(DontPromptForOverwrite));
    internal static readonly System.ComponentModel.PropertyChangedEventArgs Filter = new System.ComponentModel.PropertyChangedEventArgs(nameof(Filter));
    internal static readonly System.ComponentModel.PropertyChangedEventArgs ImportFileList = new System.ComponentModel.PropertyChangedEventArgs(nameof(ImportFileList));
    internal static readonly System.ComponentModel.PropertyChangedEventArgs ItemImage = new System.ComponentModel.PropertyChangedEventArgs(nameof(ItemImage));
    internal static readonly System.ComponentModel.PropertyChangedEventArgs ItemName = new System.ComponentModel.PropertyChangedEventArgs(nameof(ItemName));
    internal static readonly System.ComponentModel.PropertyChangedEventArgs ItemsToBeImported = new System.ComponentModel.PropertyChangedEventArgs(nameof(ItemsToBeImported));
    internal static readonly System.ComponentModel.PropertyChangedEventArgs ItemType = new System.ComponentModel.PropertyChangedEventArgs(nameof(ItemType));
    internal static readonly System.ComponentModel.PropertyChangedEventArgs MasterList = new System.ComponentModel.PropertyChangedEventArgs(nameof(MasterList));
    internal static readonly System.ComponentModel.PropertyChangedEventArgs Position = new System.ComponentModel.PropertyChangedEventArgs(nameof(Position));
    internal static readonly System.ComponentModel.PropertyChangedEventArgs ProductId = new System.ComponentModel.PropertyChangedEventArgs(nameof(ProductId));
    internal static readonly System.ComponentModel.PropertyChangedEventArgs ProductName = new System.ComponentModel.PropertyChangedEventArgs(nameof(ProductName));
    internal static readonly System.ComponentModel.PropertyChangedEventArgs Revision = new System.ComponentModel.PropertyChangedEventArgs(nameof(Revision));
    internal static readonly System.ComponentModel.PropertyChangedEventArgs ToolTipText = new System.ComponentModel.PropertyChangedEventArgs(nameof(ToolTipText));
    internal static readonly System.ComponentModel.PropertyChangedEventArgs VendorId = new System.ComponentModel.PropertyChangedEventArgs(nameof(VendorId));
    internal static readonly System.ComponentModel.PropertyChangedEventArgs VendorImage = new System.ComponentModel.PropertyChangedEventArgs(nameof(VendorImage));
    internal static readonly System.ComponentModel.PropertyChangedEventArgs VendorName = new System.ComponentModel.PropertyChangedEventArgs(nameof(VendorName));
}

internal class ProcessedByFody {
    internal const string FodyVersion = "6.0.0.0";
    internal const string PropertyChanged = "3.1.3.0";
}
