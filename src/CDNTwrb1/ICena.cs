/*
 * Declares a COM interface over a price record with a type code, a name and two decimal amounts. A
 * .NET caller holds an object obtained from the COM server and reads or writes these four
 * properties. Each access crosses into native code, because no managed body runs. The Guid and
 * TypeIdentifier attributes make the runtime treat this declaration as the same type as any other
 * declaration that carries the same GUID, so the GUID must stay identical to the server's
 * interface.
 */
namespace CDNTwrb1
{
    /// <summary>
    /// 221c315c-8ea4-434f-b6b2-41d4a90d291b
    /// </summary>
    [System.Runtime.InteropServices.ComImport()]
    [System.Runtime.InteropServices.Guid("221C315C-8EA4-434F-B6B2-41D4A90D291B")]
    [System.Runtime.InteropServices.TypeIdentifier()]
    public interface ICena
    {
        /// <summary>
        /// The getter and setter share dispatch id 344. Late-bound IDispatch calls tell them apart
        /// by the property-get or property-put flag, not by a separate id.
        /// </summary>
        [System.Runtime.InteropServices.DispId(344)]
        int Typ {
        	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        	[System.Runtime.InteropServices.DispId(344)]
        	get;
        	// The In attribute makes the argument one-way, from .NET to the server.
        	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        	[System.Runtime.InteropServices.DispId(344)]
        	[param: System.Runtime.InteropServices.In()]
        	set;
        }
        
        /// <summary>
        /// NumerCeny goes out as a BSTR. On set the runtime allocates a native copy for the call;
        /// on get it copies the returned BSTR into a new .NET string.
        /// </summary>
        [System.Runtime.InteropServices.DispId(356)]
        string NazwaCeny {
        	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        	[System.Runtime.InteropServices.DispId(356)]
        	[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
        	get;
        	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        	[System.Runtime.InteropServices.DispId(356)]
        	[param: System.Runtime.InteropServices.In()]
        	[param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
        	set;
        }
        
        /// <summary>
        /// With no MarshalAs attribute, a decimal crosses as a 16-byte COM DECIMAL. It keeps full
        /// decimal precision, unlike the Currency-marshaled amounts in ITowar.
        /// </summary>
        [System.Runtime.InteropServices.DispId(363)]
        decimal WartoscNetto {
        	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        	[System.Runtime.InteropServices.DispId(363)]
        	get;
        	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        	[System.Runtime.InteropServices.DispId(363)]
        	[param: System.Runtime.InteropServices.In()]
        	set;
        }
        
        /// <summary>
        /// WartoscBrutto is a separate property with its own dispatch id, and nothing in this
        /// declaration derives it from WartoscNetto. A caller that changes one amount sets the
        /// other explicitly.
        /// </summary>
        [System.Runtime.InteropServices.DispId(365)]
        decimal WartoscBrutto {
        	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        	[System.Runtime.InteropServices.DispId(365)]
        	get;
        	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        	[System.Runtime.InteropServices.DispId(365)]
        	[param: System.Runtime.InteropServices.In()]
        	set;
        }
    }
}
