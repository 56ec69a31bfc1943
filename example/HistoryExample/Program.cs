/*
 * Runs the history service from a console. One Host object serves as its notification, instrument
 * and application services and as its log delegate, and the service is started for the DSC family.
 * Once the user presses Enter, the records it found are printed, handed to one action, and the
 * service is disposed.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using CalroVex.InstrumentSupport;
using CalroVex.MercuryCommonApplicationService;
using CalroVex.MercuryCommonHistoryService;
using CalroVex.MercuryCommonNotificationService;
using CalroVex.MercuryDeviceSupport;

namespace HistoryExample
{
    /// <summary>
    /// Does the host program's part: hands its services to the history service, lists what the
    /// service found, and applies one action to it.
    /// </summary>
    internal static class Program
    {
        private static void Main()
        {
            Host host = new Host();
            // The same Host is passed for all three services, so whatever the service sends to any
            // of them is written to the console.
            IHistoryService history = HistoryServiceFactory.Create(host, host, host);
            history.LoggerDelegate = host;
            history.HistoryEvent += (action, applied) =>
                Console.WriteLine("HistoryEvent: {0}, {1} records", action, applied.Count);

            history.Initialize(MercuryInstrumentTypes.DSC);
            Console.WriteLine("Searching the index; press Enter to list the records.");
            Console.ReadLine();

            // ToList takes one snapshot of the collection, so the records printed are the same
            // ones passed to ApplyAction below.
            List<Record> records = history.Collection.ToList();
            foreach (Record record in records)
            {
                // Each line shows the raw type name the record carries next to what
                // FromInstrumentTypeName makes of it.
                Console.WriteLine(
                    "{0}  {1}  {2}  {3}",
                    record.Filename,
                    record.Datetime,
                    record.InstrumentType,
                    history.FromInstrumentTypeName(record.InstrumentType));
            }

            history.ApplyAction(Actions.OpenCurrentWindow, records);
            history.Dispose();
        }
    }

    /// <summary>
    /// The host's four services, writing to the console.
    /// </summary>
    internal class Host : INotificationService, IMercuryInstrument, IApplicationService, IMercuryInstrumentLogDelegate
    {
        public InstrumentConnectionState ConnectionState
        {
            // Always reports a connected instrument.
            get { return InstrumentConnectionState.CONNECTED; }
        }

        public IntPtr AppMainWindowHandle
        {
            // IntPtr.Zero tells the service the program has no main window.
            get { return IntPtr.Zero; }
        }

        public void LogWarningMessage(ushort code, string message, bool notifyUser)
        {
            Console.WriteLine("Warning {0}: {1}", code, message);
        }

        public void LogWarningMessage(ushort code, string message, bool notifyUser, Exception exception)
        {
            Console.WriteLine("Warning {0}: {1} ({2})", code, message, exception.Message);
        }

        public void LogErrorMessage(ushort code, string message, bool notifyUser, Exception exception)
        {
            Console.WriteLine("Error {0}: {1} ({2})", code, message, exception.Message);
        }

        public void Warning(ushort code, string message, bool notifyUser)
        {
            Console.WriteLine("Instrument warning {0}: {1}", code, message);
        }

        /// <summary>
        /// Prints the question and always answers no, so any yes or no choice the service offers
        /// the user is declined.
        /// </summary>
        public bool PostTAYesNOMessageBox(string title, string content)
        {
            Console.WriteLine("{0}: {1} -> no", title, content);
            return false;
        }
    }
}
