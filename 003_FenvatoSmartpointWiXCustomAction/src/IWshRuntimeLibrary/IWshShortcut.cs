/*
 * Declares a COM interop view of a shortcut object with two string properties passed as BSTRs;
 * calls go through dispatch IDs, and TypeIdentifier marks it as an embedded type matched to the
 * COM interface by its GUID.
 */
using System;

namespace IWshRuntimeLibrary
{
    [System.Runtime.InteropServices.ComImport]
    [System.Reflection.DefaultMember("FullName")]
    [System.Runtime.InteropServices.Guid("F935DC23-1CF0-11D0-ADB9-00C04FD58A0B")]
    [System.Runtime.InteropServices.TypeIdentifier]
    public interface IWshShortcut
    {
        /// <summary>
        /// DispId 0 makes this the default member, agreeing with the DefaultMember attribute above.
        /// </summary>
        [System.Runtime.InteropServices.DispId(0)]
        string FullName { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(0)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
        get; }

        /// <summary>
        /// Getter and setter share DispId 1005, so both reach one COM property.
        /// </summary>
        [System.Runtime.InteropServices.DispId(1005)]
        string TargetPath { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(1005)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
        get; [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(1005)]
        [param: System.Runtime.InteropServices.In]
        [param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
        set; }
    }
}
