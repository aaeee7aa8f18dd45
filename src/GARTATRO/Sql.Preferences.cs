namespace GARTATRO
{
    public static partial class Sql
    {
        /// <summary>SQL of the console's preferences that the configuration pages read.</summary>
        public static readonly PreferencesStatements Preferences = new PreferencesStatements();

        public sealed class PreferencesStatements
        {
            /// <summary>When the event logs of each server were last pulled</summary>
            public readonly string SelectEvtLogPullDate = "SELECT servername, PullDate FROM tsysEventlog";

            /// <summary>The scanning services, the last seen first, with their version</summary>
            public readonly string SelectServicesDate = "SELECT servername, Version, TimeStampServerState FROM tsysScanServers ORDER BY TimeStampServerState DESC";

            /// <summary>Whether the browser checks for updates</summary>
            public readonly string SelectUpdatesDate = "SELECT UpdateCheck FROM SETTINGS";
        }
    }
}
