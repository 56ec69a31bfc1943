/*
 * Declares the instrument connection states and the host's instrument service, which reports the
 * current one.
 */
namespace CalroVex.MercuryDeviceSupport
{
    public enum InstrumentConnectionState
    {
        CONNECTED,
        INSTRUMENT_SCAN_TASK_RUNNING
    }

    /// <summary>
    /// The host's instrument service.
    /// </summary>
    public interface IMercuryInstrument
    {
        InstrumentConnectionState ConnectionState { get; }
    }
}
