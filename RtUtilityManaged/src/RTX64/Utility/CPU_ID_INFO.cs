/*
 * Gives the sequential layout that the native CPU-info query fills by reference: a size field,
 * then four flags, each marshaled as a single byte to match a native one-byte boolean.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;

#pragma warning disable 1591
namespace RennoLix.RTX64.Utility
{
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct CPU_ID_INFO
    {
        public UInt32 size;

        [MarshalAs(UnmanagedType.U1)]
        public bool CATResID_L3;

        [MarshalAs(UnmanagedType.U1)]
        public bool CATResID_L2;

        [MarshalAs(UnmanagedType.U1)]
        public bool CATResID_MBA;

        [MarshalAs(UnmanagedType.U1)]
        public bool EnergyPerformanceBias;

    }
}
