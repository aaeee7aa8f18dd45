/*
 * Loads a user's details page for the "id" logon and "domain" request values. It fetches the user
 * row, the user's machines, the basic and advanced pivot attributes, and a script action path. It
 * then sets the head title to "domain/logon", adding a row built from the request values when no
 * user row is found.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;


namespace LS.WS
{
    public static class Useraspx {
        
        public static void Load(object sender, EventArgs e, out DataTable dsAdvanced, out DataTable dsBasic, out string actionpath, out DataTable dsuser, out DataTable logoncomputers, HtmlHead header)
        {
            Page thisPage = ((Page)(HttpContext.Current.Handler));
            HttpContext context = HttpContext.Current;
            dsuser = DB.ExecuteObject("CustomReport_GetUser", DB.NewDBParameter("@userlogon", context.Request["id"]), DB.NewDBParameter("@userdomain", context.Request["domain"]));
            logoncomputers = DB.ExecuteObject("User_GetMachines", DB.NewDBParameter("@userlogon", context.Request["id"]), DB.NewDBParameter("@userdomain", context.Request["domain"]));


            dsBasic = DB.ExecuteObject("Pivotbox_GetBasicAttributes");
            dsAdvanced = DB.ExecuteObject("Pivotbox_GetAdvancedAttributes"); 


            DataTable result = DB.ExecuteObject("Script_getPath");

            // Rows[0] throws if Script_getPath returns no rows.
            actionpath = result.Rows[0]["path"].ToString();

            // The trailing slash lets callers append a file name straight to actionpath; "scripts"
            // becomes "scripts/".
            if (Strings.Right(actionpath, 1) != "/")
                actionpath = actionpath + "/";
            
            // The added row depends on the returned table having userlogon and userdomain columns
            // even when it is empty; it exists so the title line below always finds a row.
            if (dsuser.Rows.Count == 0)
            {
                DataRow dr = dsuser.NewRow();
                dr["userlogon"] = context.Request["id"];
                dr["userdomain"] = context.Request["domain"];
                dsuser.Rows.Add(dr);
            }


            // The domain comes first, so domain "CORP" and logon "jdoe" give "CORP/jdoe".
            header.Title = dsuser.Rows[0]["userdomain"] + "/" + dsuser.Rows[0]["userlogon"];


        }
    }
}
