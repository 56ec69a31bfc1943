/*
 * Supplies fixed English texts for history messages: warnings about turning on indexing, a start
 * failure, an unavailable search service, and a request to repair history.
 */
namespace CalroVex.ThermalResources.Properties
{
    public static class thermalString
    {
        /// <summary>
        /// Each property returns a constant string, so these texts are the same in every culture.
        /// </summary>
        public static string WarningHistoryIndexingUnableToSetIndexing
        {
            get { return "History could not turn on indexing for the whole data folder; some data files may be missing from the history."; }
        }

        /// <summary>
        /// Differs from the next text only in naming missing permission as the cause.
        /// </summary>
        public static string WarningHistoryIndexingPermissionException
        {
            get { return "History has no permission to turn on indexing for a data file or folder."; }
        }

        public static string WarningHistoryIndexingException
        {
            get { return "History could not turn on indexing for a data file or folder."; }
        }

        public static string HistoryStartFailed
        {
            get { return "The history service could not start."; }
        }
    }

    public static class Resources
    {
        public static string HistoryUnavailableSearchService
        {
            get { return "History is unavailable: the Windows Search service could not be used."; }
        }

        /// <summary>
        /// A short title paired with the yes or no question in HistoryFixRequestContent below.
        /// </summary>
        public static string HistoryFixRequest
        {
            get { return "Repair history"; }
        }

        public static string HistoryFixRequestContent
        {
            get { return "History could not use the Windows Search index. Register the history components now? This needs administrator rights and changes registry keys."; }
        }
    }
}
