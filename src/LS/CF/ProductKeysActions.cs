/*
 * Handles product-key requests for a page by dispatching on the cmdmode request field. On first
 * load it inserts, deletes, updates a count, or sets a stock or used flag on a key record. On
 * postback it inserts key records from search criteria. Each change is followed by
 * LSCoreUpdateITRackerComponent in the same try block, so the update runs only if the change
 * succeeded. Delete, Save and SaveNew report errors as status 500 with plain text. New and
 * Searching reply with a JSON object carrying Error, Emsg and an AddedRows entry.
 */
using System;
using System.Data.SqlClient;
using System.Data.SqlServerCe;
using System.Globalization;
using System.Web;
using System.Web.UI;
using LS.WS.Exclude;

namespace LS.CF
{
    public static class ProductKeysActions
    {
        /// <summary>
        /// The event-handler signature lets this be wired to a page event; sender and e are not
        /// read. A cmdmode value not listed in the branch for the current load type does nothing
        /// and writes no response.
        /// </summary>
        public static void Load(object sender, EventArgs e)
        {
            Page p = (Page)HttpContext.Current.Handler;
            HttpContext context = HttpContext.Current;

            // Single-record actions run only on non-postback requests, so a postback carrying
            // cmdmode "new" is ignored.
            if (p.IsPostBack == false)
            {
                switch (context.Request["cmdmode"])
                {
                    case "new": New(); break;
                    case "delete": Delete(); break;
                    case "save": Save(); break;
                    case "savenew": SaveNew(); break;
                }
            }
            else if (p.IsPostBack)
            {
                switch (context.Request["cmdmode"])
                {
                    case "Searching": Searching(); break;
                }
            }
        }

        /// <summary>
        /// Deletes the record whose id is in recordid. On success this method writes nothing to the
        /// response.
        /// </summary>
        private static void Delete()
        {
            Page p = (Page)HttpContext.Current.Handler;
            HttpContext context = HttpContext.Current;

            string recordid = context.Request["recordid"];
            try
            {
                DB.ExecuteNonQuery("LSCoreDeleteTSysProductKeys", DB.NewDBParameter("@recordid", recordid));
                DB.ExecuteNonQuery("LSCoreUpdateITRackerComponent");
            }
            catch (Exception)
            {
                // A failure in either call produces the same fixed text with status 500, and the
                // exception detail is dropped.
                p.Response.StatusCode = 500;
                p.Response.Write("SQL ERROR!");
            }
        }

        private static void Save()
        {
            Page p = (Page)HttpContext.Current.Handler;
            HttpContext context = HttpContext.Current;

            try
            {
                string recordid = context.Request["recordid"];

                // Int32.Parse throws on a missing, empty or non-numeric counts value, such as
                // "abc" or "5.0". That happens before any database call and ends in the catch as a
                // 500 with the parse message.
                Int32 counts = Int32.Parse(context.Request["counts"]);

                DB.ExecuteNonQuery("LSCoreUpdateTSysProductKeys", DB.NewDBParameter("@recordid", recordid), DB.NewDBParameter("@counts", counts));
                DB.ExecuteNonQuery("LSCoreUpdateITRackerComponent");
            }
            catch (Exception ecx)
            {
                p.Response.StatusCode = 500;
                p.Response.Write(ecx.Message);
            }
        }

        /// <summary>
        /// Updates one flag on an existing record, chosen by which request field is present.
        /// </summary>
        private static void SaveNew()
        {
            Page p = (Page)HttpContext.Current.Handler;
            HttpContext context = HttpContext.Current;

            try
            {
                string recordid = context.Request["recordid"];
                string query = String.Empty;
                Int32 state = 0;

                // stockchk takes precedence, so if both fields are sent only the stock flag
                // changes. Exactly "1" sets the flag to 1; any other value, such as "0" or "true",
                // gives 0.
                if (context.Request["stockchk"] != null)
                {
                    query = "LSCoreUpdateTSysProductKeysStock";
                    state = context.Request["stockchk"] == "1" ? 1 : 0;
                }
                else if (context.Request["usechk"] != null)
                {
                    query = "LSCoreUpdateTSysProductKeysUsed";
                    state = context.Request["usechk"] == "1" ? 1 : 0;
                }

                DB.ExecuteNonQuery(query, DB.NewDBParameter("@state", state), DB.NewDBParameter("@recordid", recordid));
                DB.ExecuteNonQuery("LSCoreUpdateITRackerComponent");
            }
            catch (Exception ecx)
            {
                p.Response.StatusCode = 500;
                p.Response.Write(ecx.Message);
            }
        }

        /// <summary>
        /// Inserts one product key and always writes a JSON reply. AddedRows holds one single-cell
        /// row: the HTML-encoded snun on success, or the HTML-encoded newitems on any error.
        /// </summary>
        private static void New()
        {
            Page p = (Page)HttpContext.Current.Handler;
            HttpContext context = HttpContext.Current;

            JsReturnObject rj = new JsReturnObject();

            try
            {
                // Each value prefers its first request field and falls back to the second when the
                // first is absent; the description is "snun", as in the search's insert.
                string productkey = context.Request["serialnumber1"] ?? context.Request["snun"];
                string username = context.Request["recordid"] ?? context.Request["newitems"];
                string licensev = context.Request["licensev1"] ?? context.Request["snun"];
                string description = context.Request["snun"];

                DB.ExecuteNonQuery("LSCoreInsertTSysProductKeys",
                    DB.NewDBParameter("@username", username),
                    DB.NewDBParameter("@productkey", productkey),
                    DB.NewDBParameter("@licensev", licensev),
                    DB.NewDBParameter("@description", description));

                DB.ExecuteNonQuery("LSCoreUpdateITRackerComponent");

                // HTML-encoding keeps characters such as < or & in the value from acting as markup
                // in the reply.
                string[] r = { HttpUtility.HtmlEncode(context.Request["snun"]) };
                rj.AddedRows.Add(r);
            }
            catch (SqlException e)
            {
                string[] r = { HttpUtility.HtmlEncode(context.Request["newitems"]) };
                rj.AddedRows.Add(r);
                rj.Error = true;

                // On SQL Server, numbers 2627 and 2601 map to the duplicate-record message; on SQL
                // Server Compact, NativeError 25016 does (the SqlCe branch below). Any other
                // database error reports ErrorCode and message.
                if (e.Number == 2627 || e.Number == 2601) rj.Emsg = "Already exist record with the same value!";
                else rj.Emsg = e.ErrorCode + " : " + e.Message;
            }
            catch (SqlCeException e)
            {
                string[] r = { HttpUtility.HtmlEncode(context.Request["newitems"]) };
                rj.AddedRows.Add(r);
                rj.Error = true;
                if (e.NativeError == 25016) rj.Emsg = "Already exist record with the same value!";
                else rj.Emsg = e.ErrorCode + " : " + e.Message;
            }
            catch (Exception ecx)
            {
                // Errors that are not database exceptions report only their message.
                rj.Error = true;
                rj.Emsg = ecx.Message;
                string[] r = { HttpUtility.HtmlEncode(context.Request["newitems"]) };
                rj.AddedRows.Add(r);
            }

            // Written after the catch blocks, so the reply goes out both on success and after any
            // caught error.
            p.Response.Write(rj.GetJson());
        }

        /// <summary>
        /// Runs on postback. It inserts key records through a procedure called with ExecuteDataset,
        /// whose returned table is not used, then replies with one display row built from the
        /// request values.
        /// </summary>
        private static void Searching()
        {
            Page p = (Page)HttpContext.Current.Handler;
            HttpContext context = HttpContext.Current;

            JsReturnObject rj = new JsReturnObject();

            try
            {
                // Only the exact text "Yes" counts as checked; "yes", "1" or an absent field all
                // give 0. SaveNew, by contrast, tests for "1".
                int usechk = context.Request["usechk"] == "Yes" ? 1 : 0;
                int stockchk = context.Request["stockchk"] == "Yes" ? 1 : 0;
                // A missing or non-numeric licensetype makes Parse throw, which reaches the
                // general catch before any insert.
                int licensetype = Int32.Parse(context.Request["licensetype"]);
                string usernames = context.Request["recordid"];
                string serialnumbers = context.Request["serialnumber1"];
                string descriptions = context.Request["snun"];

                DB.ExecuteDataset("LSCoreInsertTSysProductKeysSpecific",
                                                    DB.NewDBParameter("@usechk", usechk),
                                                    DB.NewDBParameter("@stockchk", stockchk),
                                                    DB.NewDBParameter("@licensetype", licensetype),
                                                    DB.NewDBParameter("@username", usernames),
                                                    DB.NewDBParameter("@serialnumber", serialnumbers),
                                                    DB.NewDBParameter("@description", descriptions));

                DB.ExecuteNonQuery("LSCoreUpdateITRackerComponent");

                // Each text is "Trial" only when licensetype equals its number, so at most one of
                // the three is filled. For example, licensetype 2 yields "<font
                // color='orange'></font> / <font color='orange'>Trial</font> - <font
                // color='orange'></font>". Values outside 1 to 3 leave all three empty.
                string licensetypetext1 = licensetype.ToString(CultureInfo.InvariantCulture) == "1" ? "Trial" : string.Empty;
                string licensetypetext2 = licensetype.ToString(CultureInfo.InvariantCulture) == "2" ? "Trial" : string.Empty;
                string licensetypetext3 = licensetype.ToString(CultureInfo.InvariantCulture) == "3" ? "Trial" : string.Empty;

                string licenseTypeText = "<font color='orange'>" + licensetypetext1 + "</font> / <font color='orange'>" + licensetypetext2 + "</font> - <font color='orange'>" + licensetypetext3 + "</font>";
                // Each fragment starts with a closing font tag and ends with an opening one. The
                // used flag is formatted with the same helper as the stock flag.
                string _stockchktext = "</font> <font color='orange'>" + Stockchktext(stockchk) + "</font> <font size='1'>";
                string _usechktext = "</font> <font color='orange'>" + Stockchktext(usechk) + "</font> <font size='1'>";

                // Cell order is used, user, serial, description, license type, stock. Request text
                // is HTML-encoded, while the built fragments are sent as markup.
                string[] r = new string[] {
                                                       _usechktext,
                                                       HttpUtility.HtmlEncode(usernames),
                                                       HttpUtility.HtmlEncode(serialnumbers),
                                                       HttpUtility.HtmlEncode(descriptions),
                                                       licenseTypeText,
                                                       _stockchktext
                                                   };

                rj.AddedRows.Add(r);

            }
            catch (SqlException e)
            {
                // Database errors reply with a fixed one-cell row rather than echoing request
                // values.
                string[] r = { "Counters error" };
                rj.AddedRows.Add(r);
                rj.Error = true;

                if (e.Number == 2627 || e.Number == 2601) rj.Emsg = "Already exist record with the same value!";
                else rj.Emsg = e.ErrorCode + " : " + e.Message;
            }
            catch (SqlCeException e)
            {
                string[] r = { "Counters error" };
                rj.AddedRows.Add(r);
                rj.Error = true;
                if (e.NativeError == 25016) rj.Emsg = "Already exist record with the same value!";
                else rj.Emsg = e.ErrorCode + " : " + e.Message;
            }
            catch (Exception ecx)
            {
                rj.Error = true;
                rj.Emsg = ecx.Message;
                // This catch echoes newitems, a field the search itself does not read.
                string[] r = { HttpUtility.HtmlEncode(context.Request["newitems"]) };
                rj.AddedRows.Add(r);
            }

            p.Response.Write(rj.GetJson());
        }

        /// <summary>
        /// Returns "True" only for exactly 1 and an empty string for any other value, including 0
        /// and negatives.
        /// </summary>
        static string Stockchktext(int stockchk)
        {
            if (stockchk == 1)
            {
                return "True";
            }

            return string.Empty;
        }

    }
}
