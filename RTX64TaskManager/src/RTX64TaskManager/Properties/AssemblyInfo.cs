using System.Runtime.InteropServices;

// The single-instance mutex of the main window is named after this GUID.
[assembly: Guid("5b0e2a8c-7d4f-4c1e-9a63-2f81d4b7c9e0")]
