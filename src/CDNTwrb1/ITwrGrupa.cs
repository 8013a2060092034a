/*
 * Declares a small COM interface over a group record with a code, a name and an integer
 * identifier. All three are readable and writable through runtime-supplied accessors that forward
 * to the COM server. As with the other imported interfaces here, the GUID identifies the type, so
 * it must match the server's definition exactly.
 */
namespace CDNTwrb1
{
    /// <summary>
    /// 6bcd691a-58e9-4c03-9ebc-3a4be5c30134
    /// </summary>
    [System.Runtime.InteropServices.ComImport()]
    [System.Runtime.InteropServices.Guid("6BCD691A-58E9-4C03-9EBC-3A4BE5C30134")]
    [System.Runtime.InteropServices.TypeIdentifier()]
    public interface ITwrGrupa
    {
        /// <summary>
        /// Kod has dispatch id 316 here, while ITowar.Kod uses 322. Late-bound callers must use the
        /// id of the interface they actually hold.
        /// </summary>
        [System.Runtime.InteropServices.DispId(316)]
        string Kod {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispId(316)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
            get;
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispId(316)]
            [param: System.Runtime.InteropServices.In()]
            [param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
            set;
        }

        /// <summary>
        /// Nazwa is marshaled as a BSTR in both directions, and the returned native string is
        /// copied into a new .NET string.
        /// </summary>
        [System.Runtime.InteropServices.DispId(317)]
        string Nazwa {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispId(317)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
            get;
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispId(317)]
            [param: System.Runtime.InteropServices.In()]
            [param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
            set;
        }
        
        /// <summary>
        /// GIDNumer can be set from .NET. The setter sends any int unchecked, since this
        /// declaration enforces no range.
        /// </summary>
        [System.Runtime.InteropServices.DispId(390)]
        int GIDNumer {
        	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        	[System.Runtime.InteropServices.DispId(390)]
        	get;
        	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        	[System.Runtime.InteropServices.DispId(390)]
        	[param: System.Runtime.InteropServices.In()]
        	set;
        }
    }
}
