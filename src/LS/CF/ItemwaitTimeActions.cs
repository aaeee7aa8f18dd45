/*
 * Handles a page request by reading its "action" parameter and either updating the comment id
 * stored on one _itemwaittime row or doing that update and answering with JSON. Both paths write
 * _itemwaittimecommentident for a row chosen by a request id, then delete the 'psupdates' row from
 * _info. The edit path takes the comment id from whichever request parameter is present, while the
 * getnew path refuses negative ids and reports failures in its JSON reply.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace LS.CF
{
    public static class ItemwaitTimeActions
    {
        public static void Load(object sender, EventArgs e)
        {

            Page thePage = (Page)HttpContext.Current.Handler;
            HttpContext context = HttpContext.Current;
            // Any other or missing action value leaves the request untouched.
            switch (context.Request["action"])
            {
                case "edit":
                    HandleAddEdit();
                  
                break;
                case "getnew":
                    HandleGetNew();
                break;
            }
        }

        private static void HandleAddEdit()
        {
            Page thePage = (Page)HttpContext.Current.Handler;
            HttpContext context = HttpContext.Current;

            // The "service" value is the _itemwaittimeident key; Int32.Parse throws if it is
            // missing or not a number, and nothing here catches that.
            Int32 serviceid = Int32.Parse(context.Request["service"]);

            //  COMMENT FROM LOCAL
            if (context.Request["itemwaittimecommentident"] != null)
            {
                Int32 commentid = Int32.Parse(context.Request["itemwaittimecommentident"]);
                DB.ExecuteNonQuery("update _itemwaittime set _itemwaittimecommentident=@itemwaittimecommentident where _itemwaittimeident=@itemwaittimeident",
                DB.NewDBParameter("itemwaittimeident",serviceid),
                DB.NewDBParameter("itemwaittimecommentident",commentid));
            }
            //  REMOVE COMMENT
            else if (context.Request["removecomment"] == "1")
            {
                // Removing a comment stores -1 as the comment id, not a null.
                DB.ExecuteNonQuery("update _itemwaittime set _itemwaittimecommentident=@commentident where _itemwaittimeident=@itemwaittimeident",
                DB.NewDBParameter("itemwaittimeident",serviceid),
                DB.NewDBParameter("commentident",-1));
            }
            else if(!string.IsNullOrEmpty(context.Request["newcomment"]))
            {
                DB.ExecuteNonQuery("update _itemwaittime set _itemwaittimecommentident=@commentident where _itemwaittimeident=@itemwaittimeident",
                DB.NewDBParameter("itemwaittimeident",serviceid),
                DB.NewDBParameter("commentident",Int32.Parse(context.Request["newcomment"])));
            }
            //  SET GLOBAL COMMENT - DEFAULT
            else
            {
                // With no comment parameter given at all, the row falls back to comment id 5.
                DB.ExecuteNonQuery("update _itemwaittime set _itemwaittimecommentident=@commentident where _itemwaittimeident=@itemwaittimeident",
                DB.NewDBParameter("itemwaittimeident",serviceid),
                DB.NewDBParameter("commentident",5));

            }
            // This runs after whichever branch ran, so every edit clears the psupdates entry.
            DB.ExecuteNonQuery("delete from _info where _name = 'psupdates'");
        }

        private static void HandleGetNew()
        {
            Page thePage = (Page)HttpContext.Current.Handler;
            HttpContext context = HttpContext.Current;

            WS.Exclude.JsReturnObject js = new WS.Exclude.JsReturnObject();

          
            try
            {
                Int32 itemwaittimeident = Int32.Parse(context.Request["itemwaittimeident"]);
                Int32 newcommentident = Int32.Parse(context.Request["newcommentident"]);
                    // For example, newcommentident=-1 skips the update but still reaches the
                    // psupdates delete below.
                    if (newcommentident < 0)
                    {
                        thePage.Response.StatusCode = 500;
                        js.Error = true;
                        js.Emsg = "Invalid comment id";
                    }
                    else
                    {
                        DB.ExecuteNonQuery("update _itemwaittime set _itemwaittimecommentident=@commentident where _itemwaittimeident=@itemwaittimeident",
                        DB.NewDBParameter("itemwaittimeident",itemwaittimeident),
                        DB.NewDBParameter("commentident",newcommentident));

                        // On success the reply carries the stored id as its single added row, such
                        // as ["7"].
                        js.AddedRows.Add(new String[] { newcommentident.ToString() });
                    }
                
               
                DB.ExecuteNonQuery("delete from _info where _name = 'psupdates'");
              
            }
            catch (Exception err)
            {
                // A parse or database failure lands here with the status code unchanged; if
                // parsing failed, the psupdates delete was skipped, and the request's "savedrows"
                // value is echoed back as a row.
                js.Error = true;
                js.Emsg = err.Message;
                js.AddedRows.Add(new String[] { context.Request["savedrows"] });
            }
        
            // This is written after any 500 status, so a refused id answers its error in the JSON.
            thePage.Response.Write(js.GetJson());
            return;
          
        }
        
       
    }
}
