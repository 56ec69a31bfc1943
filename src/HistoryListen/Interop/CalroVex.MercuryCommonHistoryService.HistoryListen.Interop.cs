namespace HistoryListen.Interop {
    /// <summary>
    /// Dispatch-only COM event interface (value 2), matched by its GUID. Calls bind by DispId, so
    /// Add must stay 1 and Remove 2.
    /// </summary>
    [System.Runtime.InteropServices.TypeIdentifier()]
    [System.Runtime.InteropServices.InterfaceType(((short)(2)))]
    [System.Runtime.InteropServices.GuidAttribute("FB1ED24B-67A2-4EC0-B8EB-6E3B5D4CF4ED")]
    [System.Runtime.InteropServices.ComImport()]
    public interface _IListenerEvents {
        
        [System.Runtime.InteropServices.DispIdAttribute(1)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void Add(uint workid);
        
        [System.Runtime.InteropServices.DispIdAttribute(2)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void Remove(uint workid);
    }
}
