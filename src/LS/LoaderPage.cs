using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Resources;

/// <summary>
/// Essential Methods for Ralvorix pages
/// </summary>
/// 

namespace LS
{
    public class LoaderPage : System.Web.UI.Page
    {
        /// <summary>
        /// This constructor is necessary to allow inherited classes to have a constructor
        /// </summary>
        public LoaderPage() : base()
        {
        }
        /// <summary>
        /// Disable event validation
        /// </summary>
        public override bool EnableEventValidation
        {
            get
            {
                // Always false. The empty setter drops any value assigned by markup or code, so
                // derived pages cannot turn event validation back on.
                return false;
            }
            set
            {
            }
        }
        /// <summary>
        /// Overrides render in server function to add script manager for partial postbacks if not already there (for template pages)
        /// </summary>
        /// <param name="control"></param>
        public override void VerifyRenderingInServerForm(Control control)
        {
            // Because the base method is not called, controls rendered outside a server form do
            // not throw here. A page may hold only one script manager, so one is added only when
            // none exists, at index 0 so it precedes the controls that use it.
            if (System.Web.UI.ScriptManager.GetCurrent(Page) == null)
            {

                System.Web.UI.ScriptManager sm = new System.Web.UI.ScriptManager();
                sm.EnablePartialRendering = true;
                Page.Controls.AddAt(0, sm);
            }
        }
    }
}
