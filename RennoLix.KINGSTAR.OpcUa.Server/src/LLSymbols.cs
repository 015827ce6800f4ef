/*
 * Declares the P/Invoke entry points of the native LLSymbols64 library, which opens workspaces by
 * area number and reads tags and their attributes. Native handles come back as IntPtr through ref
 * parameters; workspaces and tags have matching Close calls, and Init and Shutdown bracket use of
 * the library.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace RennoLix.KINGSTAR.OpcUa.Server
{
    public class LLSymbols
    {
        [DllImport("LLSymbols64.dll", CharSet = CharSet.Unicode)]
        public static extern LLSymResult LLSym_Init();
        [DllImport("LLSymbols64.dll", CharSet = CharSet.Unicode)]
        public static extern LLSymResult LLSym_Shutdown();
        [DllImport("LLSymbols64.dll", CharSet = CharSet.Unicode)]
        public static extern LLSymResult LLSym_IsInitOk();
        /// <summary>
        /// On success, the workspace handle is written to out_wks; it is then passed to the tag
        /// calls and released with LLSym_CloseWorkspace.
        /// </summary>
        [DllImport("LLSymbols64.dll", CharSet = CharSet.Unicode)]
        public static extern LLSymResult LLSym_OpenWorkspace(byte plcAreaNum, ref LLSymServerAddress address, ref IntPtr out_wks);
        [DllImport("LLSymbols64.dll", CharSet = CharSet.Unicode)]
        public static extern LLSymResult LLSym_CloseWorkspace(IntPtr wks);
        [DllImport("LLSymbols64.dll", CharSet = CharSet.Unicode)]
        public static extern LLSymResult LLSym_IsValidWorkspace(IntPtr wks);
        [DllImport("LLSymbols64.dll", CharSet = CharSet.Unicode)]
        public static extern LLSymResult LLSym_GetGlobalTag(IntPtr wks, string symbolName, ref IntPtr out_tag);
        /// <summary>
        /// Gives back a native pointer to a tag list and the number of tags in it.
        /// </summary>
        [DllImport("LLSymbols64.dll", CharSet = CharSet.Unicode)]
        public static extern LLSymResult LLSym_GetGlobalTags(IntPtr wks, ref IntPtr out_tagList, ref UInt32 out_numTags);
        [DllImport("LLSymbols64.dll", CharSet = CharSet.Unicode)]
        public static extern LLSymResult LLSym_CloseTag(IntPtr tag);
        /// <summary>
        /// Text comes back in a caller-sized StringBuilder, marshaled as UTF-16 because CharSet is
        /// Unicode; bufsize passes the buffer size in and comes back updated.
        /// </summary>
        [DllImport("LLSymbols64.dll", CharSet = CharSet.Unicode)]
        public static extern LLSymResult LLSym_GetTagAttribute(IntPtr tag, string name, StringBuilder out_buf, ref UInt16 bufsize);
        [DllImport("LLSymbols64.dll", CharSet = CharSet.Unicode)]
        public static extern LLSymResult LLSym_GetTagName(IntPtr tag, StringBuilder out_buf, ref UInt16 bufsize);
        [DllImport("LLSymbols64.dll", CharSet = CharSet.Unicode)]
        public static extern LLSymResult LLSym_GetTagDataType(IntPtr tag, StringBuilder out_buf, ref UInt16 bufsize);
        [DllImport("LLSymbols64.dll", CharSet = CharSet.Unicode)]
        public static extern LLSymResult LLSym_GetTagAddress(IntPtr tag, ref IntPtr out_address);
        [DllImport("LLSymbols64.dll", CharSet = CharSet.Unicode)]
        public static extern LLSymResult LLSym_GetTagDataSize(IntPtr tag, ref UInt16 out_size);
        /// <summary>
        /// UnmanagedType.Struct marshals the object as a COM VARIANT, so values arrive as boxed
        /// .NET types.
        /// </summary>
        [DllImport("LLSymbols64.dll", CharSet = CharSet.Unicode)]
        public static extern LLSymResult LLSym_GetTagValue_VARIANT(IntPtr tag, [MarshalAs(UnmanagedType.Struct)] ref object out_value);
        [DllImport("LLSymbols64.dll", CharSet = CharSet.Unicode)]
        public static extern LLSymResult LLSym_SetTagValue_VARIANT(IntPtr tag, [MarshalAs(UnmanagedType.Struct)] object value);
        
    
    }
}
