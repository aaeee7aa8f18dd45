/*
 * Dispatches grid actions on a request action value. Non-postback requests may update a server by
 * GUID or ignore a software entry for an asset, and postbacks may remove a server. RemoveSoftware
 * and RemoveServer reply with a JsReturnObject serialized to JSON, with Error and Emsg carrying
 * any failure and one row added to AddedRows on each path. UpdateServer writes nothing on success
 * and replies to failure with status 500 and a message that includes the HTML-encoded GUID.
 */
using log4net;
using LS.WS.Exclude;
using System;
using System.Data.SqlClient;
using System.Data.SqlServerCe;
using System.Web;
using System.Web.UI;

namespace LS.CF
{
    /// <summary>
    /// This class provides all actions for Antivirus widget
    /// </summary>
    public static class AntivirusActions
    {

        /// <summary>
        /// Page load action will be executed in this class.
        /// It handles the POST and GET actions from the grid table,
        /// chosen by the action value of the request
        /// </summary> 
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public static void Load(object sender, EventArgs e)
        {
            // The current handler must be a Page, or this cast throws InvalidCastException.
            Page cp = (Page)HttpContext.Current.Handler;
            HttpContext context = HttpContext.Current;
            // The postback split is the reverse of the ActiveX handler: here two actions run on
            // non-postback requests and one on postback. Unmatched actions write nothing.
            if (!cp.IsPostBack)
            {
                string action = context.Request[dg.aid(-900244101)];
                if (action == dg.aid(-900250795))
                {
                    UpdateServer();
                }
                else if (action == dg.aid(-900250802))
                {
                    RemoveSoftware();
                }
            }
            else
            {
                string action = context.Request[dg.aid(-900244101)];
                if (action == dg.aid(-900250778))
                {
                    RemoveServer();
                }
            }
        }

        /// <summary>
        /// Function to ignore a software instance of an asset
        /// </summary>
        private static void RemoveSoftware()
        {
            Page cp = (Page)HttpContext.Current.Handler;
            HttpContext context = HttpContext.Current;
            JsReturnObject resp = new JsReturnObject();

            try
            {
                // The asset ID and software name are bound as the first and second parameters, in
                // that order.
                string AssetId = context.Request[dg.aid(-900243991)];
                string softwarename = context.Request[dg.aid(-900246608)];

                string ins_sql = dg.aid(-900250864);
                DB.ExecuteNonQuery(ins_sql, DB.NewDBParameter(dg.aid(-900245357), AssetId), DB.NewDBParameter(dg.aid(-900245176), softwarename));


                // Only the software name is echoed back as the row.
                resp.AddedRows.Add(new string[] { softwarename });
            }
            catch (SqlException e)
            {
                // On failure the row carries the asset ID instead of the software name.
                resp.AddedRows.Add(new string[] { context.Request[dg.aid(-900243991)] });
                resp.Error = true;
                // 2627 and 2601 are SQL Server duplicate-key errors and get a fixed message; other
                // codes get the HRESULT and the text.
                if (e.Number == 2627 || e.Number == 2601)
                {
                    resp.Emsg = dg.aid(-900250671);
                }
                else
                {
                    resp.Emsg = e.ErrorCode + dg.aid(-900251083) + e.Message;
                }
            }
            catch (SqlCeException e)
            {
                resp.AddedRows.Add(new string[] { context.Request[dg.aid(-900243991)] });
                resp.Error = true;
                // 25016 is SQL Server Compact's duplicate unique-index value, mapped to the same
                // fixed message.
                if (e.NativeError == 25016)
                {
                    resp.Emsg = dg.aid(-900250671);
                }
                else
                {
                    resp.Emsg = e.ErrorCode + dg.aid(-900251083) + e.Message;
                }
            }
            catch (Exception e)
            {
                // Any other failure reports the raw exception message.
                resp.Error = true;
                resp.Emsg = e.Message;
                resp.AddedRows.Add(new string[] { context.Request[dg.aid(-900243991)] });
            }

            // return Json data string to Javascript handler
            cp.Response.Write(resp.GetJson());
        }

        /// <summary>
        /// Function to update a server by its GUID
        /// </summary>
        private static void UpdateServer()
        {
            Page cp = (Page)HttpContext.Current.Handler;
            HttpContext context = HttpContext.Current;

            // Get NewGUID info from webpage.
            string NewGUID = context.Request[dg.aid(-900250745)];
            // The GUID is read before the try block so the catch can put it in the error message.
            try
            {
                string sql = dg.aid(-900250744);
                DB.ExecuteNonQuery(sql, DB.NewDBParameter(dg.aid(-900245357), NewGUID));
            }
            catch (Exception)
            {
                // catch error, return HTTP response 500 error
                cp.Response.StatusCode = 500;
                // HtmlEncode escapes the request-supplied GUID before it goes into the response.
                // The exception itself is not reported.
                cp.Response.Write(dg.aid(-900251579) + HttpUtility.HtmlEncode(NewGUID) + dg.aid(-900251545));
                return;
            }
        }

        /// <summary>
        /// Function to remove a server by its GUID
        /// </summary>
        private static void RemoveServer()
        {
            Page cp = (Page)HttpContext.Current.Handler;
            HttpContext context = HttpContext.Current;
            JsReturnObject resp = new JsReturnObject();

            try
            {
                // Get NewGUID info from webpage.
                string NewGUID = context.Request[dg.aid(-900251642)];

                // Delete server
                string sql = dg.aid(-900251637);
                // The GUID is passed unchecked, and a missing value passes null to NewDBParameter.
                DB.ExecuteNonQuery(sql, DB.NewDBParameter(dg.aid(-900245357), NewGUID));

                // Update Jquery data grid
                String[] row = new String[] { NewGUID };
                // The GUID is echoed back as the row's only cell.
                resp.AddedRows.Add(row);
            }
            catch (SqlException e)
            {
                // A failed delete still adds a row, built from a different request key than the
                // GUID.
                resp.AddedRows.Add(new string[] { context.Request[dg.aid(-900243991)] });
                resp.Error = true;

                // Duplicate-key codes map to the same fixed message RemoveSoftware uses.
                if (e.Number == 2627 || e.Number == 2601)
                {
                    resp.Emsg = dg.aid(-900250671);
                }
                else
                {
                    resp.Emsg = e.ErrorCode + dg.aid(-900251083) + e.Message;
                }
            }
            catch (SqlCeException e)
            {
                resp.AddedRows.Add(new string[] { context.Request[dg.aid(-900243991)] });
                resp.Error = true;

                // SQL Server Compact's duplicate-key code gets the same mapping.
                if (e.NativeError == 25016)
                {
                    resp.Emsg = dg.aid(-900250671);
                }
                else
                {
                    resp.Emsg = e.ErrorCode + dg.aid(-900251083) + e.Message;
                }
            }
            catch (Exception e)
            {
                // Other failures report the exception message as is.
                resp.Error = true;
                resp.Emsg = e.Message;
                resp.AddedRows.Add(new string[] { context.Request[dg.aid(-900243991)] });
            }

            // return Json data string to Javascript handler
            cp.Response.Write(resp.GetJson());
        }


    }
}
