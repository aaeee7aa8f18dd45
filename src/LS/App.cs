using System.Configuration;
using System.Web;
using System.Web.UI;

namespace LS {
    /// <summary>
    /// Provides application state properties
    /// </summary>
    public static class App {

        /// <summary>
        /// Gets Connectionstring from Web.config file and keeps it in the application state
        /// </summary>
        /// <returns>Connectionstring</returns>
        public static string ConnectionString() {
            // The first call copies the connection string from configuration into application
            // state. Later calls return the stored copy, so a changed value is not seen until
            // application state is reset.
            if (HttpContext.Current.Application[dg.aid(-900245420)] == null) {
                // Throws NullReferenceException if the named connection string entry is absent
                // from configuration.
                HttpContext.Current.Application[dg.aid(-900245420)] = ConfigurationManager.ConnectionStrings[dg.aid(-900245427)].ConnectionString;
            }
            return HttpContext.Current.Application[dg.aid(-900245420)].ToString();
        }

        /// <summary>
        /// Gets value whether running application is using SQL Server
        /// </summary>
        /// <returns>TRUE if its SQL Server SQL Express Server, FALSE if it is SQL Compact Server</returns>
        public static bool IsSQLServer() {
            // A bool must already be stored under this key. A missing value or a value of another
            // type makes the unboxing cast throw.
            return (bool)HttpContext.Current.Application[dg.aid(-900245380)];
        }
    }
}
