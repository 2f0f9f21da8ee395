using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace Microsoft.Office.Interop.Word
{
    /// <summary>
    /// The GUID identifies Word's application interface. With TypeIdentifier, the runtime treats
    /// this local declaration as equivalent to any interop type carrying the same GUID, so no
    /// separate interop assembly has to ship with it.
    /// </summary>
    [ComImport]
    [Guid("00020970-0000-0000-C000-000000000046")]
    [DefaultMember("Name")]
    [TypeIdentifier]
    public interface _Application
    {
        //
        // Summary:
        //     Returns the name of the application.
        [DispId(0)]
        string Name
        {
            // DispId 0 is the dispatch default member, which matches DefaultMember("Name") on the
            // interface.
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(0)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }

        //
        // Summary:
        //     Returns or sets the location of the startup folder for the current user. Read/write.
        [DispId(83)]
        string StartupPath
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(83)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            // The BSTR setter is declared but never called here; only the getter is read.
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(83)]
            [param: In]
            [param: MarshalAs(UnmanagedType.BStr)]
            set;
        }

        /// <summary>
        /// Adds Quit method to class.
        /// </summary>
        /// <param name="SaveChanges">Save chages option.</param>
        /// <param name="OriginalFormat">Origianl file format option.</param>
        /// <param name="RouteDocument">Route the document to the next recipient after closing.</param>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1105)]
        void Quit([In][Optional][MarshalAs(UnmanagedType.Struct)] ref object SaveChanges, [In][Optional][MarshalAs(UnmanagedType.Struct)] ref object OriginalFormat, [In][Optional][MarshalAs(UnmanagedType.Struct)] ref object RouteDocument);
    }
}
