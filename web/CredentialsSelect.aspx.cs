using System;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace LS.Pages
{
    /// <summary>
    /// The credential picker: the credentials of a type on a GET; on a postback it creates and links a
    /// credential, or links the selected ones, and answers JSON only.
    /// </summary>
    public class CredentialsSelect : Page
    {
        protected GridView gvCredentials;

        protected void Page_Load(object sender, EventArgs e)
        {
            gvCredentials.DataSource = LS.CF.Credentialsactions.SelectLoad(sender, e);
            gvCredentials.DataBind();
        }

        protected override void Render(HtmlTextWriter writer)
        {
            if (!IsPostBack)
                base.Render(writer);
        }
    }
}
