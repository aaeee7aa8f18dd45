using System;
using System.Data;
using System.Web.UI.WebControls;

namespace LS.Pages
{
    /// <summary>
    /// The page of a directory user (User.aspx?id=logon&amp;domain=domain): its record and the computers it logged on to.
    /// </summary>
    public class UserPage : System.Web.UI.Page
    {
        protected DataTable dsAdvanced, dsBasic, dsuser, logoncomputers;
        protected string actionpath;
        protected GridView user, computers, basic, advanced;

        protected void Page_Load(object sender, EventArgs e)
        {
            LS.WS.Useraspx.Load(sender, e, out dsAdvanced, out dsBasic, out actionpath, out dsuser, out logoncomputers, Header);
            user.DataSource = dsuser;
            computers.DataSource = logoncomputers;
            basic.DataSource = dsBasic;
            advanced.DataSource = dsAdvanced;
            DataBind();
        }
    }
}
