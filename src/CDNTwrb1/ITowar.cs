/*
 * Declares the COM interface of a record that a .NET caller reads and writes through a
 * runtime-provided proxy. Scalar values such as codes, names, quantities and rates are plain
 * properties, while Dostawca, Ceny and Grupy hand back further COM objects that the caller
 * navigates into. Every accessor is marked InternalCall, so there is no managed body: each call
 * becomes a native call into the COM server, and a failing result is raised as an exception. The
 * interface has no InterfaceType attribute, so it defaults to dual, and early-bound calls are
 * bound by member position. Members must therefore not be reordered, inserted between or removed.
 */
namespace CDNTwrb1
{
    /// <summary>
    /// 094cd660-342d-4e35-80e0-d54f4b559ef6
    /// </summary>
    [System.Runtime.InteropServices.ComImport()]
    [System.Runtime.InteropServices.Guid("094CD660-342D-4E35-80E0-D54F4B559EF6")]
    [System.Runtime.InteropServices.TypeIdentifier()]
    public interface ITowar
    {
        /// <summary>
        /// ID has only a getter, so the identifier can be read but not assigned from .NET.
        /// IKontakt.ID also uses dispatch id 10, which is allowed because dispatch ids are unique
        /// only within one interface.
        /// </summary>
        [System.Runtime.InteropServices.DispId(10)]
        int ID {
        	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        	[System.Runtime.InteropServices.DispId(10)]
        	get;
        }

        /// <summary>
        /// This declaration puts no range on Typ, so any int is forwarded to the server as is.
        /// </summary>
        [System.Runtime.InteropServices.DispId(321)]
        int Typ {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispId(321)]
            get;
            // Like every setter here, it takes an in-only argument, and nothing is copied back to
            // the caller after the call.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispId(321)]
            [param: System.Runtime.InteropServices.In()]
            set;
        }

        /// <summary>
        /// Strings in this interface are marshaled as BSTR. On set the runtime allocates a BSTR
        /// copy for the call. On get it copies the returned BSTR into a new .NET string and frees
        /// the native one.
        /// </summary>
        [System.Runtime.InteropServices.DispId(322)]
        string Kod {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispId(322)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
            get;
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispId(322)]
            [param: System.Runtime.InteropServices.In()]
            [param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
            set;
        }

        /// <summary>
        /// Nazwa uses dispatch id 323. A late-bound caller that names the property resolves it to
        /// this id.
        /// </summary>
        [System.Runtime.InteropServices.DispId(323)]
        string Nazwa {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispId(323)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
            get;
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispId(323)]
            [param: System.Runtime.InteropServices.In()]
            [param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
            set;
        }

        [System.Runtime.InteropServices.DispId(324)]
        string SWW {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispId(324)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
            get;
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispId(324)]
            [param: System.Runtime.InteropServices.In()]
            [param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
            set;
        }
        
        /// <summary>
        /// Currency marshaling turns the decimal into a 64-bit integer scaled by 10,000. For
        /// example, setting 23.5 sends 235000. Only four decimal places survive, and values must
        /// fit within roughly plus or minus 922 trillion.
        /// </summary>
        [System.Runtime.InteropServices.DispId(326)]
        decimal Stawka {
        	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        	[System.Runtime.InteropServices.DispId(326)]
        	[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Currency)]
        	get;
        	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        	[System.Runtime.InteropServices.DispId(326)]
        	[param: System.Runtime.InteropServices.In()]
        	[param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Currency)]
        	set;
        }
        
        /// <summary>
        /// NumerCeny is a plain int with a getter and a setter, and this declaration puts no bound
        /// on it.
        /// </summary>
        [System.Runtime.InteropServices.DispId(329)]
        int NumerCeny {
        	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        	[System.Runtime.InteropServices.DispId(329)]
        	get;
        	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        	[System.Runtime.InteropServices.DispId(329)]
        	[param: System.Runtime.InteropServices.In()]
        	set;
        }

        [System.Runtime.InteropServices.DispId(330)]
        string JM {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispId(330)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
            get;
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispId(330)]
            [param: System.Runtime.InteropServices.In()]
            [param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
            set;
        }

        /// <summary>
        /// Dostawca is typed as object and marshaled as IDispatch. Any value that is set must be a
        /// COM-visible object exposing IDispatch. A value that is read comes back as a runtime
        /// callable wrapper, which must be cast to a specific interface before its members can be
        /// called early-bound.
        /// </summary>
        [System.Runtime.InteropServices.DispId(347)]
        object Dostawca {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispId(347)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.IDispatch)]
            get;
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispId(347)]
            [param: System.Runtime.InteropServices.In()]
            [param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.IDispatch)]
            set;
        }

        /// <summary>
        /// KodDostawcy is a separate string property with its own dispatch id, and nothing in this
        /// declaration keeps it in step with Dostawca.
        /// </summary>
        [System.Runtime.InteropServices.DispId(348)]
        string KodDostawcy {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispId(348)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
            get;
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispId(348)]
            [param: System.Runtime.InteropServices.In()]
            [param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
            set;
        }
        
        /// <summary>
        /// Quantities use double and are marshaled as an 8-byte floating value. Unlike the Currency
        /// rates, they can carry more than four decimal places, but they are subject to binary
        /// rounding.
        /// </summary>
        [System.Runtime.InteropServices.DispId(349)]
        double IloscMin {
        	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        	[System.Runtime.InteropServices.DispId(349)]
        	get;
        	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        	[System.Runtime.InteropServices.DispId(349)]
        	[param: System.Runtime.InteropServices.In()]
        	set;
        }
        
        [System.Runtime.InteropServices.DispId(350)]
        double IloscMax {
        	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        	[System.Runtime.InteropServices.DispId(350)]
        	get;
        	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        	[System.Runtime.InteropServices.DispId(350)]
        	[param: System.Runtime.InteropServices.In()]
        	set;
        }
        
        /// <summary>
        /// IloscZam, IloscMin and IloscMax are independent properties. This declaration enforces no
        /// ordering such as minimum not above maximum.
        /// </summary>
        [System.Runtime.InteropServices.DispId(351)]
        double IloscZam {
        	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        	[System.Runtime.InteropServices.DispId(351)]
        	get;
        	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        	[System.Runtime.InteropServices.DispId(351)]
        	[param: System.Runtime.InteropServices.In()]
        	set;
        }
        
        /// <summary>
        /// StawkaZak uses the same Currency marshaling as Stawka, so the same four-decimal limit
        /// and range apply.
        /// </summary>
        [System.Runtime.InteropServices.DispId(367)]
        decimal StawkaZak {
        	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        	[System.Runtime.InteropServices.DispId(367)]
        	[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Currency)]
        	get;
        	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        	[System.Runtime.InteropServices.DispId(367)]
        	[param: System.Runtime.InteropServices.In()]
        	[param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Currency)]
        	set;
        }
        
        /// <summary>
        /// Ceny has only a getter. The collection comes back as an interface pointer to the
        /// server's object, so any change goes through that collection's own members rather than by
        /// assigning a new collection.
        /// </summary>
        [System.Runtime.InteropServices.DispId(380)]
        CDNBase.ICollection Ceny {
        	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        	[System.Runtime.InteropServices.DispId(380)]
        	[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
        	get;
        }

        /// <summary>
        /// StawkaVat is a string, not a number. It travels as BSTR text, and no numeric conversion
        /// happens in this interface.
        /// </summary>
        [System.Runtime.InteropServices.DispId(384)]
        string StawkaVat {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispId(384)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
            get;
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispId(384)]
            [param: System.Runtime.InteropServices.In()]
            [param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
            set;
        }

        /// <summary>
        /// StawkaVatZak is also a string and has no declared link to the Currency-typed StawkaZak.
        /// </summary>
        [System.Runtime.InteropServices.DispId(385)]
        string StawkaVatZak {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispId(385)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
            get;
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispId(385)]
            [param: System.Runtime.InteropServices.In()]
            [param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
            set;
        }
        
        /// <summary>
        /// Grupy uses dispatch id 390, the same number ITwrGrupa gives GIDNumer. The ids belong to
        /// different interfaces and do not refer to each other. The collection is typed only as
        /// CDNBase.ICollection, so its items must be cast by the caller.
        /// </summary>
        [System.Runtime.InteropServices.DispId(390)]
        CDNBase.ICollection Grupy {
        	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        	[System.Runtime.InteropServices.DispId(390)]
        	[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
        	get;
        }
        
        /// <summary>
        /// TwGGIDNumer is a plain int with a getter and a setter. Any value is forwarded to the
        /// server without checks on this side.
        /// </summary>
        [System.Runtime.InteropServices.DispId(392)]
        int TwGGIDNumer {
        	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        	[System.Runtime.InteropServices.DispId(392)]
        	get;
        	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        	[System.Runtime.InteropServices.DispId(392)]
        	[param: System.Runtime.InteropServices.In()]
        	set;
        }

        /// <summary>
        /// Nazwa1 is get-only and has its own dispatch id, 183, distinct from the 323 used by
        /// Nazwa.
        /// </summary>
        [System.Runtime.InteropServices.DispId(183)]
        string Nazwa1 {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispId(183)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
            get;
        }

        /// <summary>
        /// UstawEAN is the only method in this interface. It returns void, so the runtime checks
        /// the server's result code and raises a failure as an exception rather than returning it.
        /// The argument crosses as an in-only BSTR.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(1993)]
        void UstawEAN([System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string _EAN);
    }
}
