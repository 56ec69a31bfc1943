using System;

namespace CalroVex.MercuryCommonApplicationService
{
    /// <summary>
    /// The host's application service.
    /// </summary>
    public interface IApplicationService
    {
        /// <summary>
        /// IntPtr.Zero while the program has no main window.
        /// </summary>
        IntPtr AppMainWindowHandle { get; }

        /// <summary>
        /// Asks the user a yes or no question; true is yes.
        /// </summary>
        bool PostTAYesNOMessageBox(string title, string content);
    }
}
