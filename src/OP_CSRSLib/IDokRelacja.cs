/*
 * Declares a COM interface with three writable integers, ParentTyp, DokumentTyp and DokumentId.
 * They are read and set on a server object through runtime-supplied accessors, with each access
 * made as a native COM call.
 */
namespace OP_CSRSLib
{
    /// <summary>
    /// 58f37d75-5d94-4b28-abb2-86afb86ddf29
    /// </summary>
    [System.Runtime.InteropServices.ComImport()]
    [System.Runtime.InteropServices.Guid("58F37D75-5D94-4B28-ABB2-86AFB86DDF29")]
    [System.Runtime.InteropServices.TypeIdentifier()]
    public interface IDokRelacja
    {
        /// <summary>
        /// ParentTyp uses dispatch id 301, apart from the 310 and 311 of the two Dokument
        /// properties. Late-bound callers select each property by its id.
        /// </summary>
        [System.Runtime.InteropServices.DispId(301)]
        int ParentTyp {
        	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        	[System.Runtime.InteropServices.DispId(301)]
        	get;
        	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        	[System.Runtime.InteropServices.DispId(301)]
        	[param: System.Runtime.InteropServices.In()]
        	set;
        }
        
        [System.Runtime.InteropServices.DispId(310)]
        int DokumentTyp {
        	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        	[System.Runtime.InteropServices.DispId(310)]
        	get;
        	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        	[System.Runtime.InteropServices.DispId(310)]
        	[param: System.Runtime.InteropServices.In()]
        	set;
        }
        
        /// <summary>
        /// DokumentId and DokumentTyp are separate properties, so setting one leaves the other
        /// unchanged at this level. A caller changing both must assign each.
        /// </summary>
        [System.Runtime.InteropServices.DispId(311)]
        int DokumentId {
        	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        	[System.Runtime.InteropServices.DispId(311)]
        	get;
        	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        	[System.Runtime.InteropServices.DispId(311)]
        	[param: System.Runtime.InteropServices.In()]
        	set;
        }
    }
}
