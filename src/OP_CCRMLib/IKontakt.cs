/*
 * Declares a COM interface over a record with a read-only ID and NumerPelny, several writable
 * integers and a description string. It also has a Podmiot reference typed by another imported
 * interface and two collections, Dokumenty and Uczestnicy, reached as further COM objects. A .NET
 * caller gets such an object from the server, reads or sets its properties, and walks the
 * collections through their own interface. Each access is a native COM call made by the runtime,
 * and the GUID must match the server's interface for the type to be recognised.
 */
namespace OP_CCRMLib
{
    /// <summary>
    /// 9e8b4e76-be3c-4482-a06e-740263be6751
    /// </summary>
    [System.Runtime.InteropServices.ComImport()]
    [System.Runtime.InteropServices.Guid("9E8B4E76-BE3C-4482-A06E-740263BE6751")]
    [System.Runtime.InteropServices.TypeIdentifier()]
    public interface IKontakt
    {
        /// <summary>
        /// ID is get-only. It shares dispatch id 10 with ITowar.ID, which is allowed because
        /// dispatch ids are scoped to one interface.
        /// </summary>
        [System.Runtime.InteropServices.DispId(10)]
        int ID {
        	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        	[System.Runtime.InteropServices.DispId(10)]
        	get;
        }
        
        /// <summary>
        /// Podmiot is marshaled as a typed interface pointer, so any object assigned must implement
        /// CDNHeal.IPodmiot. Reading it yields a wrapper over the server's object, not a copy, so
        /// changes made through it affect that object.
        /// </summary>
        [System.Runtime.InteropServices.DispId(269)]
        CDNHeal.IPodmiot Podmiot {
        	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        	[System.Runtime.InteropServices.DispId(269)]
        	[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
        	get;
        	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        	[System.Runtime.InteropServices.DispId(269)]
        	[param: System.Runtime.InteropServices.In()]
        	[param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
        	set;
        }
        
        /// <summary>
        /// NumerPelny has only a getter, so it cannot be assigned from .NET and its value comes
        /// from the server object.
        /// </summary>
        [System.Runtime.InteropServices.DispId(315)]
        string NumerPelny {
        	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        	[System.Runtime.InteropServices.DispId(315)]
        	[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
        	get;
        }
        
        /// <summary>
        /// PodID, OpiekunId, Zadanie and Przypomnienie are plain ints with getters and setters.
        /// This declaration puts no range or consistency rule on them, so any int is passed to the
        /// server as is.
        /// </summary>
        [System.Runtime.InteropServices.DispId(319)]
        int PodID {
        	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        	[System.Runtime.InteropServices.DispId(319)]
        	get;
        	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        	[System.Runtime.InteropServices.DispId(319)]
        	[param: System.Runtime.InteropServices.In()]
        	set;
        }
        
        [System.Runtime.InteropServices.DispId(321)]
        int OpiekunId {
        	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        	[System.Runtime.InteropServices.DispId(321)]
        	get;
        	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        	[System.Runtime.InteropServices.DispId(321)]
        	[param: System.Runtime.InteropServices.In()]
        	set;
        }
        
        [System.Runtime.InteropServices.DispId(330)]
        int Zadanie {
        	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        	[System.Runtime.InteropServices.DispId(330)]
        	get;
        	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        	[System.Runtime.InteropServices.DispId(330)]
        	[param: System.Runtime.InteropServices.In()]
        	set;
        }
        
        [System.Runtime.InteropServices.DispId(333)]
        int Przypomnienie {
        	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        	[System.Runtime.InteropServices.DispId(333)]
        	get;
        	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        	[System.Runtime.InteropServices.DispId(333)]
        	[param: System.Runtime.InteropServices.In()]
        	set;
        }
        
        /// <summary>
        /// Opis crosses as an in-only BSTR on set, and on get it is copied into a new .NET string.
        /// </summary>
        [System.Runtime.InteropServices.DispId(339)]
        string Opis {
        	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        	[System.Runtime.InteropServices.DispId(339)]
        	[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
        	get;
        	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        	[System.Runtime.InteropServices.DispId(339)]
        	[param: System.Runtime.InteropServices.In()]
        	[param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
        	set;
        }
        
        /// <summary>
        /// Dokumenty has no setter. The collection is returned as an interface pointer, so any
        /// change must go through the returned collection's own members.
        /// </summary>
        [System.Runtime.InteropServices.DispId(362)]
        CDNBase.ICollection Dokumenty {
        	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        	[System.Runtime.InteropServices.DispId(362)]
        	[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
        	get;
        }
        
        /// <summary>
        /// Like Dokumenty, Uczestnicy is typed only as CDNBase.ICollection. The element type is not
        /// stated here, so items must be cast by the caller.
        /// </summary>
        [System.Runtime.InteropServices.DispId(420)]
        CDNBase.ICollection Uczestnicy {
        	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        	[System.Runtime.InteropServices.DispId(420)]
        	[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
        	get;
        }
    }
}
