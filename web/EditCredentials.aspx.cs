/*
 * Passes the credential form's controls by ref to GARTATRO.CF.EditCredentials.Load.
 */
using System;
using System.Web.UI;
using System.Web.UI.HtmlControls;

namespace LS.Pages
{
    /// <summary>
    /// Edits a credential's name, login and password; a postback answers JSON only.
    /// </summary>
    public class EditCredentials : Page
    {
        protected HtmlInputText txtName, txtLogin, txtPassword1, txtPassword2;
        protected HtmlGenericControl lblType;
        protected HtmlInputHidden txtCredID;
        protected HtmlImage credImage;

        protected void Page_Load(object sender, EventArgs e)
        {
            GARTATRO.CF.EditCredentials.Load(ref txtName, ref txtLogin, ref lblType, ref txtCredID, ref txtPassword1, ref txtPassword2, ref credImage);
        }

        protected override void Render(HtmlTextWriter writer)
        {
            // On a postback base.Render is skipped, so the response holds only what Load wrote,
            // with none of this page's markup.
            if (!IsPostBack)
                base.Render(writer);
        }
    }
}
