/*
 * Deletes a web user when the request's action is delwebuser, passing the numeric webuserid and
 * the uptobrowser value to del16. It then writes a JsReturnObject as JSON that echoes uptobrowser,
 * or on failure echoes newname with Error and the message set. Other actions write nothing.
 */
using System;
using System.Data.SqlClient;
using System.Data.SqlServerCe;
using System.Web;
using System.Web.UI;
using LS.WS.Exclude;

namespace LS.CF
{
    public  static class WebUserActions
    {
        public static void Load(object sender, EventArgs e)
        {
            Page p = (Page)HttpContext.Current.Handler;
            HttpContext c = HttpContext.Current;

            // delwebuser webuserid, uptobrowser
            if (c.Request["action"] == "delwebuser")
            {
                JsReturnObject jsObj = new JsReturnObject();

                try
                {
                    // int.Parse sits inside the try, so a missing or non-numeric id becomes an
                    // error reply.
                    int webuserid = int.Parse(c.Request["webuserid"]);
                    string uptobrowser = c.Request["uptobrowser"];

                    DB.ExecuteNonQuery("del16",
                        DB.NewDBParameter("servername", webuserid),
                        DB.NewDBParameter("name", uptobrowser)
                        );
                    jsObj.AddedRows.Add(new string[] { uptobrowser });

                }
                catch (Exception ex)
                {
                    jsObj.Error = true;
                    jsObj.Emsg = ex.Message;
                    jsObj.AddedRows.Add(new string[] { c.Request["newname"] });
                }


                p.Response.Write(jsObj.GetJson());
            }

        }

    }
}
