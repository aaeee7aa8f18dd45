/*
 * Gathers the licence and version details for the start page into the caller's ref variables. It
 * reads the licence from the signed-in user in session, and the versions from the database and
 * application state. When the session carries the partner-setup flag, it also queues a one-time
 * client script built from the licence's order reference.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace GARTATRO.CF
{
    public static class Default
    {
        public static void Load(ref Boolean FreeOrTrial, 
            ref DataTable dsservices, 
            ref String licenseEdition, 
            ref LicenseStatus licenseStatus, 
            ref String serviceversion, 
            ref String validuntil, 
            ref String webversion, 
            ref Boolean updates)
        {

            HttpContext context = HttpContext.Current;
            Page page = (Page)HttpContext.Current.Handler;

            // Needs a signed-in session; the expiry date is formatted with that user's date
            // format.
            WebUser user = (WebUser)context.Session[SessionKey.User];

            licenseEdition = user.License.Edition.ToString();
            validuntil = user.License.Validto.ToString(user.DateFormat);
            licenseStatus = user.License.Status;
            FreeOrTrial = user.License.FreeOrTrial;

            dsservices = DB.ExecuteDataset(Sql.Preferences.SelectServicesDate);
            // Needs at least one row from the services query.
            serviceversion = dsservices.Rows[0][jKey.Version].ToString();
            updates = (Boolean)DB.ExecuteScalar(Sql.Preferences.SelectUpdatesDate);
            webversion = context.Application[AppKey.WebVersion].ToString();

            if (context.Session[SessionKey.PartnerSetup] == AppKey.PartnerActive)
            {
                // With addScriptTags true, the script text is wrapped in script tags, and the
                // LsJs.PartnerPopUp key allows only one registration per page.
                page.ClientScript.RegisterStartupScript(page.GetType(), LsJs.PartnerPopUp, GetMailTo(), true);
                // Removing the flag stops the popup from appearing on later loads.
                context.Session.Remove(SessionKey.PartnerSetup);
            }
        }
        private static string GetMailTo()
        {
                StringBuilder mailto = new StringBuilder();
                var license = User.Current().License;
                mailto.Append(AppKey.LsPartnerMail + license.OrderReference + AppKey.LsPartnerMailBody);
                return mailto.ToString();
        }
    }
}
