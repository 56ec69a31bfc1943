/*
 * Keeps an observable, lock-synchronized list of history records drawn from the Windows Search
 * index, and offers instrument-type lookups over those records. Construction prepares the data
 * directory for indexing and sets up collection synchronization. Initialize then starts a
 * background worker that clears the list, makes sure the search service is running, queries for
 * .tri files and starts a COM listener. Add and Remove change the list by index work id, and every
 * write to the collection happens under _lock, the same lock handed to WPF binding. When the
 * search or listener setup fails, the user can be offered a registration helper followed by a
 * retry.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Security.Principal;
using System.ServiceProcess;
using System.Threading;
using System.Windows.Data;

using Microsoft.Search.Interop;

using CalroVex.MercuryCommonApplicationService;
using CalroVex.MercuryCommonNotificationService;
using CalroVex.PrismUtility;
using CalroVex.InstrumentSupport;
using CalroVex.ThermalResources.Properties;
using CalroVex.MercuryDeviceSupport;
using CRIS = CalroVex.CommonComponents.ResultsHandler.InstrumentGeneral;

namespace CalroVex.MercuryCommonHistoryService
{
    internal class HistoryService : SelfService<IHistoryService>, IHistoryService, IInstrumentTypeCheck, HistoryListen.Interop._IListenerEvents
    {
        /// <summary>
        /// Bound by the UI; modify it only while holding _lock, because
        /// EnableCollectionSynchronization registers that lock for readers on other threads.
        /// </summary>
        private readonly ObservableCollection<Record> _collection = new ObservableCollection<Record>();

        /// <summary>
        /// Connection-point cookie returned by Advise; -1 when no listener is subscribed.
        /// </summary>
        private int _cookie;

        public MercuryInstrumentTypes _instrumentType;

        /// <summary>
        /// Indexed by the numeric value of MercuryInstrumentTypes, so the order of these groups
        /// must follow the enum's values. FromInstrumentTypeName matches names here exactly and
        /// case-sensitively.
        /// </summary>
        private readonly List<List<string>> _instrumentTypeNames = new List<List<string>>()
        {
            new List<string>()
            {
                "DSC3500",
                "DSC2500",
                "DSC250",
                "DSC25",
                "DSC25P",
                "DSC2500M",
                "DSC250M",
                "DSC25M",
                "Mercury DSC",
                "MercuryDSC",
                "MercuryDSCMultiSample",
                "X3DSC",
                "X3 DSC"
            },
            new List<string>()
            {
                "TGA5500",
                "TGA550",
                "TGA55",
                "Mercury TGA",
                "MercuryTGA",
            },
            new List<string>()
            {
                "SDT650",
                "Mercury SDT",
                "MercurySDT",
            },
            new List<string>()
            {
                "HP-TGA750",
                "HP-TGA75",
                "HPTGA",
                "Rubo TGA",
                "RuboTga",
                "RuboTGA",
                "Mercury Nano"
            },
            new List<string>()
            {
                "TMA450",
                "TMA450EM",
                "Mercury TMA"
            },
            new List<string>()
            {
                "AR1500EX",
                "AR2000EX",
                "ARG2",
                "Discovery HR-1",
                "Discovery HR-2",
                "Discovery HR-3"
            },
            new List<string>()
            {
                "AresG2",
                "RSAG2",
                "NGDMA"
            }
        };

        /// <summary>
        /// Live COM listener, or null when not listening; assigned through BeginListen's out
        /// parameter and reset by EndListen.
        /// </summary>
        private HistoryListen.Interop.IListener _listener;

        private readonly object _lock = new object();

        public HistoryService(
            INotificationService notificationService, IMercuryInstrument instrumentService, IApplicationService applicationService)
        {
            this.NotificationService = notificationService ??
                throw new ArgumentNullException("notificationService");

            this.InstrumentService = instrumentService ??
                throw new ArgumentNullException("instrumentService");

            this.ApplicationService = applicationService ??
                throw new ArgumentNullException("applicationService");

            // Created if absent so the attribute update below has a directory to walk.
            string path = @"C:\ProgramData\TA Instruments\TRIOS\Data";
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }

            /**
             * Just a precaution, attribute is typically cleared from parent. Also, there are
             * typically no sub-directories in a standard installation.
             */
            AttributeAssistant.Update(
                path,
                FileAttributes.NotContentIndexed,
                AttributeAssistant.Action.CLEAR,
                true,
                this.HandleError);

            // HandleError has already logged each individual failure; this adds one more warning
            // once the whole walk has finished.
            if (this.HasAttributeErrors)
            {
                this.NotificationService.LogWarningMessage(
                    1180,
                    thermalString.WarningHistoryIndexingUnableToSetIndexing,
                    true);
            }

            // Lets WPF read the collection on the UI thread while the worker thread fills it,
            // provided every writer holds this same lock.
            BindingOperations.EnableCollectionSynchronization(this.Collection, this._lock);

            // Built once; ExecuteQuery's column order and Record's positional parsing both follow
            // this list.
            this.PropertyList = this.BuildProperyList();
        }

        protected INotificationService NotificationService { get; set; }
        protected IMercuryInstrument InstrumentService { get; set; }
        protected IApplicationService ApplicationService { get; set; }

        protected bool HasAttributeErrors { get; set; }

        // This list of properties is an ordered list.
        private List<string> PropertyList { get; set; }

        public ObservableCollection<Record> Collection
        {
            get { return _collection; }
        }

        public event HistoryEventHandler HistoryEvent;

        protected bool IsOnline
        {
            get { return this.InstrumentService.ConnectionState == InstrumentConnectionState.CONNECTED || this.InstrumentService.ConnectionState == InstrumentConnectionState.INSTRUMENT_SCAN_TASK_RUNNING; }
        }

        public IMercuryInstrumentLogDelegate LoggerDelegate { get; set; }

        /// <summary>
        /// Serves as the callback for AttributeAssistant.Update and may run once per failing entry.
        /// Each call leaves HasAttributeErrors true for the constructor's summary check.
        /// </summary>
        protected void HandleError(Exception ex)
        {
            /**
             * Changing file attributes may require admin privileges, and the file system
             * may not support every attribute.
             */
            this.HasAttributeErrors = true;

            if (ex is UnauthorizedAccessException)
            {
                this.NotificationService.LogWarningMessage(
                    1180,
                    thermalString.WarningHistoryIndexingPermissionException, false, ex);
            }
            else
            {
                this.NotificationService.LogWarningMessage(
                    1180,
                    thermalString.WarningHistoryIndexingException, false, ex);
            }
        }

        /// <summary>
        /// A null list, unlike an empty one, is skipped. Records are appended in query order, with
        /// the lock held for the whole batch.
        /// </summary>
        protected void AddRecords(List<Record> lr)
        {
            if (lr == null)
            {
                return;
            }

            lock (this._lock)
            {
                foreach (Record r in lr)
                {
                    this.Collection.Add(r);
                }
            }
        }

        /// <summary>
        /// Looks up a single indexed item by work id and appends whatever the index returns. An id
        /// with no match adds nothing, and an id already in the collection is appended again.
        /// </summary>
        public void Add(uint workid)
        {
            ISearchQueryHelper queryHelper = CalroVex.MercuryCommonHistoryService.Search.BuildQuery(workid, this.PropertyList);
            var records = CalroVex.MercuryCommonHistoryService.Search.ExecuteQuery(queryHelper);
            this.AddRecords(records);
        }

        public void Remove(uint workid)
        {
            Console.WriteLine(workid);
            lock (this._lock)
            {
                // Walks backwards so RemoveAt never shifts an entry that has not been visited yet.
                // This lets every record with this id be removed, for example duplicates at
                // positions 2 and 5.
                for (int i = this.Collection.Count - 1; i >= 0; --i)
                {
                    if (this._collection[i].WorkId == workid)
                    {
                        this._collection.RemoveAt(i);
                    }
                }
            }
        }

        /// <summary>
        /// Stops and releases the COM listener before detaching the collection from binding
        /// synchronization.
        /// </summary>
        public override void Dispose()
        {
            this.EndListen(ref this._listener, ref this._cookie);

            BindingOperations.DisableCollectionSynchronization(this.Collection);
        }

        /// <summary>
        /// Initializes the instrument history of records.
        /// </summary>
        public void Initialize(MercuryInstrumentTypes instrumentType)
        {
            this._instrumentType = instrumentType;

            // start a thread to initialize the history records
            var worker = new Thread(this.InitWorker);
            try
            {
                // Returns at once; the search and the listener setup run on the worker thread, so
                // the collection fills later.
                worker.Start();
            }
            catch (Exception ex)
            {
                // We may need debugging to attach before the history service is actually
                // available, in which case we shouldn't log it as a real failure. This is
                // pretty janky but it's the easiest way to avoid alarming people working
                // on TRIOS's code while still reporting errors to the users.
                if (Debugger.IsAttached) return;

                this.NotificationService.LogErrorMessage(2048, thermalString.HistoryStartFailed, false, ex);
            }
        }

        /// <summary>
        /// TRIOS supported instrument type names.
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public IList<string> InstrumentTypeNames(MercuryInstrumentTypes type)
        {
            // Uses the enum value as an index into _instrumentTypeNames; a value past the last
            // group throws ArgumentOutOfRangeException.
            return _instrumentTypeNames[(int)type];
        }

        /// <summary>
        /// Execute primary actions pertaining history records operations.
        /// Open current view data
        /// Open in new window
        /// Copy to new experiment
        /// Save to file
        /// Update record information (meta data)
        /// Remove record
        /// </summary>
        /// <param name="action">Action</param>
        /// <param name="records">Based on selected records</param>
        public void ApplyAction(Actions action, List<Record> records)
        {
            // Only the six listed actions reach HistoryEvent subscribers. Any other value is
            // ignored, and nothing happens when there are no subscribers.
            switch (action)
            {
                case Actions.OpenCurrentWindow:
                case Actions.OpenNewWindow:
                case Actions.CopyProcedureToNewExperiment:
                case Actions.SaveFile:
                case Actions.UpdateMetaData:
                case Actions.RemoveRecord:
                    this.HistoryEvent?.Invoke(action, records);
                    break;
            }
        }

        public bool IsUserAdministrator()
        {
            bool isAdmin;
            WindowsIdentity user = null;
            // Any failure while reading the current identity counts as not an administrator, and
            // the identity is disposed in finally either way.
            try
            {
                //get the currently logged in user
                user = WindowsIdentity.GetCurrent();
                WindowsPrincipal principal = new WindowsPrincipal(user);
                isAdmin = principal.IsInRole(WindowsBuiltInRole.Administrator);
            }
            catch (UnauthorizedAccessException)
            {
                isAdmin = false;
            }
            catch (Exception)
            {
                isAdmin = false;
            }
            finally
            {
                if (user != null)
                {
                    user.Dispose();
                }
            }

            return isAdmin;
        }

        protected void NotifyUnavailable()
        {
            // LoggerDelegate must be assigned before the worker thread can reach this call.
            this.LoggerDelegate.Warning(
                1039,
                Resources.HistoryUnavailableSearchService,
                true);
        }

        protected void TryWSS()
        {
            // Attempt to start search service
            ServiceController service = new ServiceController("WSearch");
            // Starts the Windows Search service only when it is not already running, then waits up
            // to 15 seconds for it; WaitForStatus throws if that time runs out.
            if (service.Status != ServiceControllerStatus.Running)
            {
                service.Start();
                service.WaitForStatus(ServiceControllerStatus.Running, new TimeSpan(0, 0, 15));
            }

            // If the service still is not running, the exception makes the caller's search attempt
            // fail.
            if (service.Status != ServiceControllerStatus.Running)
            {
                throw new Exception();
            }
        }

        protected void TryRegMe()
        {
            using Process proc = new Process
            {
                StartInfo =
                {
                    WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory,
                    FileName = "regme",
                    UseShellExecute = !this.IsUserAdministrator(),
                    CreateNoWindow = true,
                    Verb = "runas"
                }
            };

            // Attempt to run registration module
            proc.Start();
            // A user without administrator rights gets the helper launched through the shell with
            // the runas verb, which asks for elevation; an administrator runs it directly. This
            // call blocks until the helper exits, and a non-zero exit code becomes an exception.
            proc.WaitForExit();

            if (proc.ExitCode != 0)
            {
                throw new Exception();
            }
        }

        /// <summary>
        /// Supported files extend from TRI. Properties are built in a predefined order
        /// from TRIOS and HistoryService.
        /// </summary>
        protected void TryQuery()
        {
            // Matches every indexed file whose name ends in .tri and appends the results to the
            // collection.
            ISearchQueryHelper queryHelper = CalroVex.MercuryCommonHistoryService.Search.BuildQuery(".tri", this.PropertyList);
            var records = CalroVex.MercuryCommonHistoryService.Search.ExecuteQuery(queryHelper);
            this.AddRecords(records);
        }

        /// <summary>
        /// Try to search. If an initial attempt fails, and the host operating system
        /// is 64bit, we may need to run a fix. Give the user a chance to initiate the
        /// fix (some users may not appreciate changes to registry keys).
        /// </summary>
        protected void Search()
        {
            // Throws if the search service cannot be started, which skips both the query and the
            // fix prompt.
            this.TryWSS();

            // With a debugger attached the query is skipped, so the collection stays empty.
            if (Debugger.IsAttached) return;

            try
            {
                this.TryQuery();
                return;
            }
            catch (Exception)
            {
                if (Debugger.IsAttached) throw;

                // The registration fix is offered only on 64-bit Windows with major version 6 or
                // later; on other systems the query exception propagates unchanged.
                if (!Environment.Is64BitOperatingSystem || Environment.OSVersion.Version.Major < 6) throw;

                // With no main window there is nobody to ask, so the method returns quietly with
                // no records and no error.
                if (this.ApplicationService.AppMainWindowHandle == IntPtr.Zero) return;

                // Declining the prompt rethrows the query failure; accepting it falls through to
                // the fix below.
                if (!this.ApplicationService.PostTAYesNOMessageBox(
                    Resources.HistoryFixRequest,
                    Resources.HistoryFixRequestContent)) throw;
            }

            // Fix path: run the registration helper, make sure the service is running again, and
            // retry the query once. Any failure here propagates to InitWorker.
            this.TryRegMe();
            this.TryWSS();
            this.TryQuery();
        }

        public MercuryInstrumentTypes? FromInstrumentTypeName(string name)
        {
            MercuryInstrumentTypes? type = null;
            // Returns the first enum value whose name group contains the exact string. For
            // example, "MercuryTGA" selects the second group's value, while "mercurytga" or an
            // unlisted name yields null.
            foreach (MercuryInstrumentTypes x in Enum.GetValues(typeof(MercuryInstrumentTypes)))
            {
                if (this.InstrumentTypeNames(x).Contains(name))
                {
                    type = x;
                    break;
                }
            }

            return type;
        }

        public bool IsThermal(MercuryInstrumentTypes? type)
        {
            if (type != null)
            {
                // Relies on every thermal type coming before RHEOLOGY in the enum's order; null
                // counts as neither thermal nor rheology.
                return type < MercuryInstrumentTypes.RHEOLOGY;
            }
            return false;
        }

        public bool IsRheology(MercuryInstrumentTypes? type)
        {
            if (type != null)
            {
                // RHEOLOGY itself and every value after it count as rheology.
                return type >= MercuryInstrumentTypes.RHEOLOGY;
            }
            return false;
        }

        public bool IsTma(MercuryInstrumentTypes? type)
        {
            if (type != null)
            {
                return type == MercuryInstrumentTypes.TMA;
            }
            return false;
        }

        public bool IsX3(MercuryInstrumentModels? type)
        {
            if (type != null)
            {
                return type == MercuryInstrumentModels.X3DSC;
            }
            return false;
        }

        public bool StringMatchesRheoType(string s, CRIS.InstrumentType type)
        {
            // Only lowering since "contains" will imply a match
            if (string.IsNullOrEmpty(s)) return false;
            // ToLower uses the current culture, and each comparison below lowers both sides the
            // same way.
            string lowered = s.ToLower();

            // Enum names use underscores, so Discovery_Hr_1 lowers to discovery_hr_1. Stored names
            // that contain spaces and hyphens therefore match only through the branches below.
            if (lowered == type.ToString().ToLower())
            {
                return true;
            }

            // Handles legacy conditions - file history may have legacy names
            if (type == CRIS.InstrumentType.Discovery_Hr_1 && lowered == "Discovery HR-1".ToLower())
            {
                return true;
            }
            // A higher model type also accepts the names of the lower models in its series. For
            // type Discovery_Hr_2 the string "Discovery HR-1" matches, but for Discovery_Hr_1 the
            // string "Discovery HR-2" does not.
            if (type == CRIS.InstrumentType.Discovery_Hr_2 &&
                (lowered == "Discovery HR-1".ToLower() ||
                    lowered == "Discovery HR-2".ToLower()))
            {
                return true;
            }
            if (type == CRIS.InstrumentType.Discovery_Hr_3 &&
                (lowered == "Discovery HR-1".ToLower() ||
                    lowered == "Discovery HR-2".ToLower() ||
                    lowered == "Discovery HR-3".ToLower()))
            {
                return true;
            }
            if (type == CRIS.InstrumentType.Trios_Hr_10 && lowered == "Discovery HR10".ToLower())
            {
                return true;
            }
            if (type == CRIS.InstrumentType.Trios_Hr_20 &&
                (lowered == "Discovery HR10".ToLower() ||
                    lowered == "Discovery HR20".ToLower()))
            {
                return true;
            }
            if (type == CRIS.InstrumentType.Trios_Hr_30 &&
                (lowered == "Discovery HR10".ToLower() ||
                    lowered == "Discovery HR20".ToLower() ||
                    lowered == "Discovery HR30".ToLower()))
            {
                return true;
            }
            // This is a substring match: any name containing dma, such as NGDMA, counts for this
            // type.
            if (type == CRIS.InstrumentType.Dma_Arg2 && lowered.Contains("dma"))
            {
                return true;
            }

            return false;
        }

        private void InitWorker()
        {
            // Clears the collection before searching so that a repeated Initialize does not
            // duplicate records.
            lock (this._lock)
            {
                this.Collection.Clear();
            }
            try
            {
                // If Search throws, the listener steps are skipped and the user is told that
                // history is unavailable.
                this.Search();

                // A listener from an earlier Initialize is released before the new one starts.
                this.EndListen(ref this._listener, ref this._cookie);
                // Important details regarding validation (dates)
                this.BeginListen(out this._listener, out this._cookie);
            }
            catch
            {
                // We may need debugging to attach before the history service is actually
                // available, in which case we shouldn't log it as a real failure. This is
                // pretty janky but it's the easiest way to avoid alarming people working
                // on TRIOS's code while still reporting errors to the users.
                if (Debugger.IsAttached) return;

                // Reached for any failure from Search, EndListen or BeginListen.
                this.NotifyUnavailable();
            }
        }

        protected List<string> BuildProperyList()
        {
            // Order matters here. ExecuteQuery appends these names as columns after the helper's
            // own item URL column, and Record reads fields by position, so entry i lands at index
            // i + 1 (workid at 1, System.Filename at 2). Adding or moving an entry needs the
            // matching change in Record's constructor.
            List<string> pl = new List<string>()
            {
                "workid",
                "System.Filename",
                "CalroVex.TRIOS.Datetime",
                "CalroVex.TRIOS.InstrumentType",
                "CalroVex.TRIOS.ProjectName",
                "CalroVex.TRIOS.Comments",
                "CalroVex.TRIOS.Operator",
                "CalroVex.TRIOS.SampleName",
                "CalroVex.TRIOS.ProcedureName",
                "CalroVex.TRIOS.Mode",
                "CalroVex.TRIOS.TestType",
                "CalroVex.TRIOS.PanType",
                "CalroVex.TRIOS.SamplePanNumber",
                "CalroVex.TRIOS.InstrumentSerial",
                "CalroVex.TRIOS.InstrumentName",
                "CalroVex.TRIOS.Segments",
                "CalroVex.TRIOS.RheologyGeometery",
                "CalroVex.TRIOS.Ticks",
                "CalroVex.TRIOS.Probe",
                "CalroVex.TRIOS.SamplePanNumberB",
                "CalroVex.TRIOS.SamplePanNumberC"
            };

            return pl;
        }

        /// <summary>
        /// Begins listening
        /// </summary>
        /// <param name="listener">com ref</param>
        /// <param name="cookie">listener id</param>
        protected void BeginListen(out HistoryListen.Interop.IListener listener, out int cookie)
        {
            // Both outputs start in the not-listening state, so a failure while creating the
            // listener leaves null and -1.
            listener = null;
            cookie = -1;

            try
            {
                listener = new HistoryListen.Interop.Listener();
                // Subscribes this object as the event sink for _IListenerEvents; the cookie
                // identifies that subscription for Unadvise.
                this.GetConnectionPoint(listener).Advise(this, out cookie);
                listener.BeginListen();
                return;
            }
            catch
            {
                if (Debugger.IsAttached) throw;

                // Failure handling matches Search. The exception is rethrown under a debugger or
                // on older or 32-bit systems. Without a main window the method returns quietly. If
                // the user declines the prompt, the exception is rethrown.
                if (!Environment.Is64BitOperatingSystem || Environment.OSVersion.Version.Major < 6) throw;

                if (this.ApplicationService.AppMainWindowHandle == IntPtr.Zero) return;

                if (!this.ApplicationService.PostTAYesNOMessageBox(
                    Resources.HistoryFixRequest,
                    Resources.HistoryFixRequestContent)) throw;
            }

            // Listening is not retried here after the helper runs; a later Initialize ends any
            // listener and begins a new one.
            this.TryRegMe();
        }

        /// <summary>
        /// Ends listening
        /// </summary>
        /// <param name="listener">historlistener</param>
        /// <param name="cookie">listener id</param>
        protected void EndListen(ref HistoryListen.Interop.IListener listener, ref int cookie)
        {
            // Does nothing when not listening. Because the field is reset below, a second call is
            // also a no-op.
            if (listener == null)
            {
                return;
            }

            // The order is stop, unsubscribe, then release. The connection point is obtained from
            // the listener, so Unadvise has to run before ReleaseComObject.
            listener.EndListen();
            this.GetConnectionPoint(listener).Unadvise(cookie);
            Marshal.ReleaseComObject(listener);
            listener = null;
            cookie = -1;
        }

        protected IConnectionPoint GetConnectionPoint(HistoryListen.Interop.IListener listener)
        {
            IConnectionPoint point;

            Guid eventsId = typeof(HistoryListen.Interop._IListenerEvents).GUID;

            // The container is taken from the _listener field. In this class, BeginListen and
            // EndListen are always passed that field by reference, so it is the same object as
            // their argument.
            IConnectionPointContainer container = (IConnectionPointContainer)this._listener;
            container.FindConnectionPoint(ref eventsId, out point);

            return point;
        }

        private static FileAttributes RemoveAttribute(FileAttributes attributes, FileAttributes attributesToRemove)
        {
            return attributes & ~attributesToRemove;
        }
    }
}
