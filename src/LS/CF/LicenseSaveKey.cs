/*
 * Serves the license-key page. On first load it fills the text box with the stored key. On
 * postback it tests the key posted in the request and answers with a JSON result object. A posted
 * key is stored only when it tests as a licensed edition, is allowed for the database type and is
 * not expired. Storing it also sets a session notification entry, runs a component update and
 * refreshes the current user's license.
 */
using LS.WS.Exclude;
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace LS.CF
{
    public static class LicenseSaveKey
    {
        /// <summary>
        /// Only the box's Text is set. On postback the key is read from the request field, not from
        /// the box.
        /// </summary>
        public static void Load(ref TextBox licensekey)
        {
            System.Web.UI.Page p = (Page)HttpContext.Current.Handler;
            HttpContext context = HttpContext.Current;

            // On first load the key comes from the first row of the procedure result. Any failure,
            // including an empty result where Rows[0] throws, becomes status 500 with the
            // exception message written out.
            if (p.IsPostBack == false)
                try { licensekey.Text = DB.ExecuteDataset("LSUsersSelectLicenseKey").Rows[0]["licensekey"].ToString(); }
                catch (Exception x) { context.Response.StatusCode = 500; context.Response.Write(x.Message); }
            else
            {
                JsReturnObject rj = new JsReturnObject();
                try
                {
                    var tl = new License(true);
                    tl.TestLicense(context.Request["licensekey"]);

                    // NoLicense means the key did not test valid. Any other edition goes through
                    // the checks below before saving.
                    if (tl.Edition != LicenseType.NoLicense)
                    {
                        // The SQL Server check comes before the expiry check, so an expired
                        // Standard key on SQL Server gets this message instead.
                        if (App.IsSQLServer() && (tl.Edition == LicenseType.Standard750 || tl.Edition == LicenseType.Standard250))
                        {
                            rj.Emsg = "For SQL Server scanning database please enter at least an enterprise edition license.";
                            rj.Error = true;
                        }
                        else if (tl.Status == LicenseStatus.ExpiredKey)
                        {
                            // An expired key is not saved. The message holds its end date in the
                            // user's date format, its edition and who ordered it, separated by
                            // HTML line breaks.
                            rj.Emsg = "This license key is valid until " + tl.Validto.ToString(User.Current().DateFormat) + "<br/>" +
                                    "Edition: " + tl.Edition + "<br/>" +
                                    "Ordered by: " + tl.Orderedby + "<br/>" +
                                    "The key will now revert to the trial version.";
                            rj.Error = true;
                        }
                        else
                        {
                            DB.ExecuteNonQuery("LSUsersUpdateLicenseKey", DB.NewDBParameter("@licensekey", context.Request["licensekey"]));
                            context.Session[AppSessionObj.Notify.Category] = "1";
                            DB.ExecuteNonQuery("LSCoreUpdateITRackerComponent");
                            // Refresh is called only after the key has been written, so it runs
                            // against the stored value.
                            User.Current().License.Refresh();
                            rj.Error = false;
                        }
                    }
                    else { rj.Emsg = "Invalid licensekey!"; rj.Error = true; }

                }
                catch (Exception x) { rj.Error = true; rj.Emsg = x.Message; }

                // Reached on every postback path, caught exceptions included, so the client always
                // receives a JSON object with Error set.
                context.Response.Write(JSONHelper.ToJSON(rj));
            }
        }
    }
}
