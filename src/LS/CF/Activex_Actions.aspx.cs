/*
 * Handles grid actions by dispatching on a request action value: postbacks may add an exclusion,
 * and other requests may update an item or an exclusion. Each handler gets the page and context
 * from HttpContext and runs one parameterized statement through DB.ExecuteNonQuery. UpdateItem and
 * ExcludeItem reply with a JsReturnObject as JSON. They fill AddedRows even on failure and set
 * Error with a message, and they map duplicate-key errors from SQL Server or SQL Server Compact to
 * a fixed message. UpdateExclusion writes nothing on success and answers failures with status 500
 * and the exception text.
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
    /// This class provides all actions for Activex clean-up
    /// </summary> 
    public static class ActiveX_ActivexActions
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
            // The same action key selects different handlers depending on whether the request is a
            // postback. An unmatched or missing action writes nothing.
            if (cp.IsPostBack)
            {
                string action = context.Request[dg.aid(-900244101)];
                if (action == dg.aid(-900244114))
                {
                    ExcludeItem();
                }
            }
            else
            {
                string action = context.Request[dg.aid(-900244101)];
                if (action == dg.aid(-900244198))
                {
                    UpdateItem();
                }
                else if (action == dg.aid(-900244172))
                {
                    UpdateExclusion();
                }
            }
        }

        /// <summary>
        /// This function updates an exclusion by its ID
        /// </summary>
        private static void UpdateExclusion()
        {
            Page cp = (Page)HttpContext.Current.Handler;
            HttpContext context = HttpContext.Current;
            try
            {
                // The ID is passed as an unparsed string, and a missing value passes null to
                // NewDBParameter.
                string ExclusionID = context.Request[dg.aid(-900244177)];
                string sql = dg.aid(-900244012);
                // Nothing is written on success, so the client gets a body only when this fails.
                DB.ExecuteNonQuery(sql, DB.NewDBParameter(dg.aid(-900245357), ExclusionID));
            }
            catch (Exception e)
            {
                // catch error, return HTTP response 500 error
                cp.Response.StatusCode = 500;
                cp.Response.Write(e.Message);
                return;
            }
        }

        /// <summary>
        /// Function to update an item from the data grid
        /// </summary>
        private static void UpdateItem()
        {
            Page cp = (Page)HttpContext.Current.Handler;
            HttpContext context = HttpContext.Current;
            string sql;
            string assetname;
            string description;
            JsReturnObject resp = new JsReturnObject();
            try
            {
                // Each value falls back to a second request key when the first is absent. The ??
                // operator replaces only null, so an empty string is kept.
                assetname = context.Request[dg.aid(-900243994)] ?? context.Request[dg.aid(-900246608)];
                string Filename = context.Request[dg.aid(-900244177)] ?? context.Request[dg.aid(-900243991)];
                description = context.Request[dg.aid(-900244177)] ?? context.Request[dg.aid(-900246608)];

                sql = dg.aid(-900244091);
                // Parameters are bound in the order file name, description, asset name.
                DB.ExecuteNonQuery(sql, DB.NewDBParameter(dg.aid(-900245357), Filename), DB.NewDBParameter(dg.aid(-900245176), description), DB.NewDBParameter(dg.aid(-900251069), assetname));


                // The echoed row comes from the request, not from the database.
                resp.AddedRows.Add(new string[] { context.Request[dg.aid(-900246608)] });
            }
            catch (SqlException e)
            {
                // A failed update still returns one row, taken from a different request key than
                // the success row.
                resp.AddedRows.Add(new string[] { context.Request[dg.aid(-900243991)] });
                resp.Error = true;

                // 2627 and 2601 are SQL Server's unique constraint and unique index violations,
                // and both get the duplicate message.
                if (e.Number == 2627 || e.Number == 2601)
                {
                    resp.Emsg = dg.aid(-900251063);
                }
                else
                {
                    // ErrorCode is the exception's HRESULT, placed before the message text.
                    resp.Emsg = e.ErrorCode + dg.aid(-900251083) + e.Message;
                }
            }
            catch (SqlCeException e)
            {
                resp.AddedRows.Add(new string[] { context.Request[dg.aid(-900243991)] });
                resp.Error = true;
                // 25016 is SQL Server Compact's duplicate value in a unique index, the counterpart
                // of the SQL Server codes above.
                if (e.NativeError == 25016)
                {
                    resp.Emsg = dg.aid(-900251063);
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
        /// Function to add an exclusion for an item from the data grid
        /// </summary>
        private static void ExcludeItem()
        {
            Page cp = (Page)HttpContext.Current.Handler;
            HttpContext context = HttpContext.Current;
            JsReturnObject resp = new JsReturnObject();

            try
            {
                // Both values are bound in this order as the two statement parameters, without
                // validation.
                string AssestID = context.Request[dg.aid(-900244177)];
                string CreatedBy = context.Request[dg.aid(-900251076)];


                string sql = dg.aid(-900251089);
                DB.ExecuteNonQuery(sql, DB.NewDBParameter(dg.aid(-900245357), AssestID), DB.NewDBParameter(dg.aid(-900245176), CreatedBy));

                // On success the row echoes the two request values; the failure paths below
                // instead echo a single different request value.
                String[] row = new String[] { AssestID, CreatedBy };
                resp.AddedRows.Add(row);
            }
            catch (SqlException e)
            {
                resp.AddedRows.Add(new string[] { context.Request[dg.aid(-900243991)] });
                resp.Error = true;
                // Duplicate-key failures get their own fixed message, distinct from the one
                // UpdateItem uses.
                if (e.Number == 2627 || e.Number == 2601)
                {
                    resp.Emsg = dg.aid(-900250909);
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
                // Same duplicate-key mapping as above, for SQL Server Compact.
                if (e.NativeError == 25016)
                {
                    resp.Emsg = dg.aid(-900250909);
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
