/*
 * Declares the contract of a history service that keeps an observable collection of Record items
 * and is set up for one instrument type through Initialize. It handles user actions on chosen
 * records, named by the Actions enum, both through ApplyAction and as HistoryEvent notifications.
 * The service also answers instrument-type questions, reports property changes and is disposable.
 */
namespace CalroVex.MercuryCommonHistoryService
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Collections.ObjectModel;
    using CalroVex.InstrumentSupport;
    using CalroVex.PrismUtility;
    using CalroVex.CommonComponents.ResultsHandler;

    /// <summary>
    /// Names the operations a caller can ask for on history records; each value is the first
    /// argument of both ApplyAction and HistoryEvent.
    /// </summary>
    public enum Actions
    {
        OpenInResultsPane,
        CopySelectedDataFiles,
        SendToRunningQueueWSI,
        SendToRunningQueueWOSI,
        SendToDesignViewWSI,
        SendToDesignViewWOSI,
        ShowProcedureInfo,
        CustomizeColumns,
        CopyProcedureToNewExperiment,
        OpenCurrentWindow,
        OpenNewWindow,
        SaveFile,
        UpdateMetaData,
        RemoveRecord
    }

    public delegate void HistoryEventHandler(Actions action, List<Record> records);

    public interface IInstrumentTypeCheck
    {
        MercuryInstrumentTypes? FromInstrumentTypeName(string name);

        bool IsThermal(MercuryInstrumentTypes? type);
        bool IsRheology(MercuryInstrumentTypes? type);
        bool IsTma(MercuryInstrumentTypes? type);
        bool IsX3(MercuryInstrumentModels? model);

        bool StringMatchesRheoType(string s, InstrumentGeneral.InstrumentType type);
    }

    public interface IHistoryService : IService, INotifyPropertyChanged, IDisposable, IInstrumentTypeCheck
    {
        ObservableCollection<Record> Collection { get; }

        void Initialize(MercuryInstrumentTypes instrumentType);

        event HistoryEventHandler HistoryEvent;

        void ApplyAction(Actions action, List<Record> records);

        IMercuryInstrumentLogDelegate LoggerDelegate { get; set; }

        IList<string> InstrumentTypeNames(MercuryInstrumentTypes type);

    }
}
