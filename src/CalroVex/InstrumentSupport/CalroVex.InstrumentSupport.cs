namespace CalroVex.InstrumentSupport
{
    /// <summary>
    /// Instrument families. Each value indexes its group of type names in HistoryService, so the
    /// order must not change; RHEOLOGY and every value after it are rheology families, the ones
    /// before it thermal.
    /// </summary>
    public enum MercuryInstrumentTypes
    {
        DSC,
        TGA,
        SDT,
        HPTGA,
        TMA,
        RHEOLOGY,
        DMA
    }

    public enum MercuryInstrumentModels
    {
        X3DSC
    }

    /// <summary>
    /// The host's log for instrument messages.
    /// </summary>
    public interface IMercuryInstrumentLogDelegate
    {
        void Warning(ushort code, string message, bool notifyUser);
    }
}
