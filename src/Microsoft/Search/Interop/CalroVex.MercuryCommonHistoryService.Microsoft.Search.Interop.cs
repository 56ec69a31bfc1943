/*
 * Declares only the Windows Search COM members this program reaches: a CSearchManager yields an
 * ISearchCatalogManager from GetCatalog, which yields an ISearchQueryHelper from GetQueryHelper.
 * The helper's column, restriction, sorting and term-expansion properties are set before
 * GenerateSQLFromUserQuery turns a user query into SQL, which runs over the provider named by
 * ConnectionString. Gap methods hold the places of skipped members so each declared call lands in
 * its native slot.
 */
namespace Microsoft.Search.Interop {
    
    [System.Runtime.InteropServices.TypeIdentifier(@"00000000-0000-0000-0000-000000000000", @"Microsoft.Search.Interop._SEARCH_TERM_EXPANSION")]
    public enum _SEARCH_TERM_EXPANSION {
        
        SEARCH_TERM_NO_EXPANSION = 0,
        
        SEARCH_TERM_PREFIX_ALL = 1,
        
        SEARCH_TERM_STEM_ALL = 2,
    }
    
    /// <summary>
    /// The Windows Search manager: new CSearchManager() creates the coclass CSearchManagerClass.
    /// </summary>
    [System.Runtime.InteropServices.ComImport()]
    [System.Runtime.InteropServices.GuidAttribute("AB310581-AC80-11D1-8DF3-00C04FB6EF69")]
    [System.Runtime.InteropServices.CoClass(typeof(CSearchManagerClass))]
    public interface CSearchManager : ISearchManager {
    }
    
    /// <summary>
    /// Has no members of its own; code creates it by calling new on the CSearchManager interface,
    /// which the CoClass attribute maps here.
    /// </summary>
    [System.Runtime.InteropServices.ComImport()]
    [System.Runtime.InteropServices.GuidAttribute("7D096C5F-AC08-4F1F-BEB7-5C22C517CE39")]
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
    public class CSearchManagerClass {
    }
    
    /// <summary>
    /// Slots must follow searchapi.h; a _VtblGap method stands for as many unused slots as its
    /// name ends with.
    /// </summary>
    [System.Runtime.InteropServices.ComImport()]
    [System.Runtime.InteropServices.GuidAttribute("AB310581-AC80-11D1-8DF3-00C04FB6EF69")]
    [System.Runtime.InteropServices.InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
    public interface ISearchManager {
        
        /// <summary>
        /// Seven skipped methods come first, so with the three IUnknown slots GetCatalog sits at
        /// vtable index 10.
        /// </summary>
        void _VtblGap1_7();
        
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
        ISearchCatalogManager GetCatalog([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] string pszCatalog);
    }
    
    [System.Runtime.InteropServices.ComImport()]
    [System.Runtime.InteropServices.GuidAttribute("AB310581-AC80-11D1-8DF3-00C04FB6EF50")]
    [System.Runtime.InteropServices.InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
    public interface ISearchCatalogManager {
        
        /// <summary>
        /// With the three IUnknown slots plus these 22, GetQueryHelper sits at vtable index 25.
        /// </summary>
        void _VtblGap1_22();
        
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
        ISearchQueryHelper GetQueryHelper();
    }
    
    /// <summary>
    /// Each property's accessors stand in vtable order, put before get.
    /// </summary>
    [System.Runtime.InteropServices.ComImport()]
    [System.Runtime.InteropServices.GuidAttribute("AB310581-AC80-11D1-8DF3-00C04FB6EF63")]
    [System.Runtime.InteropServices.InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
    public interface ISearchQueryHelper {
        
        string ConnectionString {
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)]
            get;
        }
        
        void _VtblGap1_4();
        
        _SEARCH_TERM_EXPANSION QueryTermExpansion {
            set;
            get;
        }
        
        void _VtblGap2_4();
        
        /// <summary>
        /// Comma-separated columns for the SELECT list of the generated SQL.
        /// </summary>
        string QuerySelectColumns {
            [param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)]
            set;
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)]
            get;
        }
        
        /// <summary>
        /// Extra conditions joined into the WHERE clause of the generated SQL alongside those from
        /// the user query.
        /// </summary>
        string QueryWhereRestrictions {
            [param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)]
            set;
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)]
            get;
        }
        
        string QuerySorting {
            [param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)]
            set;
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)]
            get;
        }
        
        /// <summary>
        /// Returns a full SQL statement built from pszQuery and the properties set above, meant to
        /// run over a connection opened with ConnectionString.
        /// </summary>
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)]
        string GenerateSQLFromUserQuery([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] string pszQuery);
    }
}
