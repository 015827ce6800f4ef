/*
 * Reads the machine's logical processor topology from Windows through
 * GetLogicalProcessorInformationEx with RelationAll, then walks the returned variable-length
 * records and sorts each into one of five lists returned through out parameters. The first native
 * call only learns the buffer size, the second fills unmanaged memory, and that memory is freed
 * before the method returns normally or throws.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace RTX64TaskManager
{
  internal static class CpuInfo
  {
    internal static void GetCpuInfo(out List<NativeMethods.PROCESSOR_RELATIONSHIP> processorPackages, out List<NativeMethods.PROCESSOR_RELATIONSHIP>
        processors, out List<NativeMethods.CACHE_RELATIONSHIP> caches, out List<NativeMethods.NUMA_NODE_RELATIONSHIP> numaNodes,
        out List<NativeMethods.GROUP_RELATIONSHIP> groups)
    {
      processorPackages = new List<NativeMethods.PROCESSOR_RELATIONSHIP>();
      processors = new List<NativeMethods.PROCESSOR_RELATIONSHIP>();
      caches = new List<NativeMethods.CACHE_RELATIONSHIP>();
      numaNodes = new List<NativeMethods.NUMA_NODE_RELATIONSHIP>();
      groups = new List<NativeMethods.GROUP_RELATIONSHIP>();
      uint returnLength;
      // With no buffer passed, this call is used only to put the required byte count in
      // returnLength, so its return value is not checked.
      NativeMethods.GetLogicalProcessorInformationEx(NativeMethods.LOGICAL_PROCESSOR_RELATIONSHIP.RelationAll, IntPtr.Zero, out returnLength);
      var pBuff = Marshal.AllocHGlobal((int)returnLength);
      if (!NativeMethods.GetLogicalProcessorInformationEx(
          NativeMethods.LOGICAL_PROCESSOR_RELATIONSHIP.RelationAll, pBuff, out returnLength))
      {
        // The error code is captured before FreeHGlobal so the reported value comes from the
        // failed API call.
        var lastWin32Error = Marshal.GetLastWin32Error();
        Marshal.FreeHGlobal(pBuff);
        throw new Exception(string.Format("Error GetLogicalProcessorInformationEx\n{0}", lastWin32Error));
      }

      var pos = 0;
      for (var curPos = 0; curPos < returnLength;)
      {
        var platform = NativeMethods.SYSTEM_LOGICAL_PROCESSOR_INFORMATION_EX.FromIntPtr(pBuff, pos);
        // pos now points past the fixed header, at the relationship payload that each FromIntPtr
        // below reads.
        pos += Marshal.SizeOf(typeof(NativeMethods.SYSTEM_LOGICAL_PROCESSOR_INFORMATION_EX));
        // Relationship kinds not listed here are not stored but are still stepped over.
        switch (platform.Relationship)
        {
          case NativeMethods.LOGICAL_PROCESSOR_RELATIONSHIP.RelationCache:
            caches.Add(NativeMethods.CACHE_RELATIONSHIP.FromIntPtr(pBuff, pos));
            break;
          case NativeMethods.LOGICAL_PROCESSOR_RELATIONSHIP.RelationGroup:
            groups.Add(NativeMethods.GROUP_RELATIONSHIP.FromIntPtr(pBuff, pos));
            break;
          case NativeMethods.LOGICAL_PROCESSOR_RELATIONSHIP.RelationNumaNode:
            numaNodes.Add(NativeMethods.NUMA_NODE_RELATIONSHIP.FromIntPtr(pBuff, pos));
            break;
          case NativeMethods.LOGICAL_PROCESSOR_RELATIONSHIP.RelationProcessorPackage:
            processorPackages.Add(NativeMethods.PROCESSOR_RELATIONSHIP.FromIntPtr(pBuff, pos));
            break;
          case NativeMethods.LOGICAL_PROCESSOR_RELATIONSHIP.RelationProcessorCore:
            processors.Add(NativeMethods.PROCESSOR_RELATIONSHIP.FromIntPtr(pBuff, pos));
            break;
        }
        // Records differ in length, so the walk advances by each record's own Size and resets pos
        // to the next record's start.
        curPos += platform.Size;
        pos = curPos;
      }
      Marshal.FreeHGlobal(pBuff);
    }
  }
}
