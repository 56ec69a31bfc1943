/*
 * Declares the imported COM interface of the history listener; BeginListen starts listening and
 * EndListen stops it, each called through its DispId.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace HistoryListen.Interop
{
    [GuidAttribute("9AA33032-8469-4AD6-85B5-471538C4592C"), ComImportAttribute()]
    [TypeIdentifierAttribute()]
    public interface IListener
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispIdAttribute(1)]
        void BeginListen();

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispIdAttribute(1610743809)]
        void EndListen();
    }
}
