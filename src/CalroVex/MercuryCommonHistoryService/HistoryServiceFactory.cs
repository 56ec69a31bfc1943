using CalroVex.MercuryCommonApplicationService;
using CalroVex.MercuryCommonNotificationService;
using CalroVex.MercuryDeviceSupport;

namespace CalroVex.MercuryCommonHistoryService
{
    /// <summary>
    /// Lets the host program create the history service from its own services.
    /// </summary>
    public static class HistoryServiceFactory
    {
        public static IHistoryService Create(
            INotificationService notificationService, IMercuryInstrument instrumentService, IApplicationService applicationService)
        {
            return new HistoryService(notificationService, instrumentService, applicationService);
        }
    }
}
