/*
 * Declares a COM interface with two writable integers, PodmiotTyp and PodmiotId. A caller reads or
 * sets them on a server object through runtime-supplied accessors, with each access made as a
 * native COM call.
 */
namespace OP_CCRMLib
{
    /// <summary>
    /// 69343b39-5a2d-45a0-8418-0fe8eca65fc4
    /// </summary>
    [System.Runtime.InteropServices.ComImport()]
    [System.Runtime.InteropServices.Guid("69343B39-5A2D-45A0-8418-0FE8ECA65FC4")]
    [System.Runtime.InteropServices.TypeIdentifier()]
    public interface ICrmUczestnik
    {
        /// <summary>
        /// The two values are independent properties with separate dispatch ids, 303 and 304.
        /// Setting one does not change the other at this level, so a caller that changes both must
        /// assign each.
        /// </summary>
        [System.Runtime.InteropServices.DispId(303)]
        int PodmiotTyp {
        	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        	[System.Runtime.InteropServices.DispId(303)]
        	get;
        	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        	[System.Runtime.InteropServices.DispId(303)]
        	[param: System.Runtime.InteropServices.In()]
        	set;
        }
        
        [System.Runtime.InteropServices.DispId(304)]
        int PodmiotId {
        	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        	[System.Runtime.InteropServices.DispId(304)]
        	get;
        	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        	[System.Runtime.InteropServices.DispId(304)]
        	[param: System.Runtime.InteropServices.In()]
        	set;
        }
    }
}
