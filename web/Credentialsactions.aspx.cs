using System;
using System.Web.UI;

namespace LS.Pages
{
    /// <summary>
    /// The credential actions: the edit, update and add forms on a GET, and the JSON or text answers of
    /// every other action; on a postback and for those actions the page adds no markup of its own.
    /// </summary>
    public class Credentialsactions : Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            LS.CF.Credentialsactions.Load(sender, e);
        }

        protected override void Render(HtmlTextWriter writer)
        {
            string action = Request["action"];
            if (!IsPostBack && (action == "editcred" || action == "updatesetting" || action == "updateadddetails"))
                base.Render(writer);
        }
    }
}
