using System;

namespace CalroVex.MercuryCommonNotificationService
{
    /// <summary>
    /// The host's notification service: logs a numbered message, and shows it to the user when
    /// notifyUser is true.
    /// </summary>
    public interface INotificationService
    {
        void LogWarningMessage(ushort code, string message, bool notifyUser);

        void LogWarningMessage(ushort code, string message, bool notifyUser, Exception exception);

        void LogErrorMessage(ushort code, string message, bool notifyUser, Exception exception);
    }
}
