namespace HistoryListen.Interop {
    /// <summary>
    /// Dispatch-only COM event interface, matched by its GUID. Calls bind by DispId, so
    /// Add must stay 1 and Remove 2.
    /// </summary>
    [System.Runtime.InteropServices.TypeIdentifier()]
    [System.Runtime.InteropServices.InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIDispatch)]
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
    
    /// <summary>
    /// The listener component: new Listener() creates the coclass ListenerClass, which the
    /// component registers under this project's class id.
    /// </summary>
    [System.Runtime.InteropServices.ComImport()]
    [System.Runtime.InteropServices.GuidAttribute("9AA33032-8469-4AD6-85B5-471538C4592C")]
    [System.Runtime.InteropServices.CoClass(typeof(ListenerClass))]
    public interface Listener : IListener {
    }
    
    [System.Runtime.InteropServices.ComImport()]
    [System.Runtime.InteropServices.GuidAttribute("7EF6BDD0-FE94-4A6F-94EB-644F93FE2BDE")]
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
    public class ListenerClass {
    }
}
