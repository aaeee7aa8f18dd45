/*
 * Loads and creates dashboard tab records: when the query string carries an id, the Tabs column of
 * that tblDashboards row is copied into the text box, and on postback the posted tab text is
 * inserted as a new row for the current user and the new ID is written straight to the response as
 * plain digits.
 */
namespace LS.WS {
    using System;
    using System.Globalization;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    public static class AddTabs {
        public static void Load(object sender, EventArgs e, TextBox txtTabs) {
            Page page = (Page)HttpContext.Current.Handler;
            HttpContext context = HttpContext.Current;
            if (context.Request.QueryString["id"] != null) {
                // Convert.ToInt32 throws on a non-numeric id; when no row matches, the text box
                // keeps its current text.
                var id = Convert.ToInt32(context.Request.QueryString["id"]);
                string sql = "SELECT Tabs FROM tblDashboards WHERE ID = @id";
                var dt = DB.ExecuteDataset(sql, DB.NewDBParameter("@id", id));

                if (dt.Rows.Count > 0) {
                    txtTabs.Text = dt.Rows[0]["Tabs"].ToString();
                }
                dt = null;
            }


            if (page.IsPostBack) {
                var tabs = context.Request[txtTabs.UniqueID];

                var newid = 0;
                const string SQLSTATEMENT = @"INSERT INTO tblDashboards (Tabs, ForUserID) VALUES (@tabs, @userid )";
                DB.ExecuteInsert(SQLSTATEMENT, out newid, DB.NewDBParameter("@tabs", tabs), DB.NewDBParameter("@userid", User.Current().PageID));
                context.Response.Write(newid.ToString(CultureInfo.InvariantCulture));
            }
        }
    }
}
