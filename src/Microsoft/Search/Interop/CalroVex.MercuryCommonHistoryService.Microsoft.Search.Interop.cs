namespace Microsoft.Search.Interop {
    
    /// <summary>
    /// Values must match the COM definition, so never renumber or reorder them.
    /// </summary>
    [System.Runtime.InteropServices.TypeIdentifier(@"00000000-0000-0000-0000-000000000000", @"Microsoft.Search.Interop._SEARCH_TERM_EXPANSION")]
    public enum _SEARCH_TERM_EXPANSION {
        
        SEARCH_TERM_NO_EXPANSION = 0,
        
        SEARCH_TERM_PREFIX_ALL = 1,
        
        SEARCH_TERM_STEM_ALL = 2,
    }
}
