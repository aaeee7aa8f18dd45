/*
 * One helper call per load fills the day count, displayed domain role, domain and result table. It
 * also receives the text boxes and the role list by ref. No binding happens in the class.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Xml.Linq;

namespace LS.Pages
{
    /// <summary>
    /// The event summary widget: event counts per log, code, source and role.
    /// </summary>
    public class EventSummaryWidget : LS.BaseControl
    {
        protected HtmlForm WidgetForm;
        /// <summary>
        /// dayss (a number) and days (a TextBox) are separate fields, and both are handed to the
        /// helper.
        /// </summary>
        protected int dayss, thedomainrole;
        protected string displaydomainrole, domain;
        protected DataTable result;
        protected TextBox txtdomain, days;
        protected DropDownList domainrole;

        protected void Page_Load(object sender, EventArgs e)
        {
            LS.Widgets.EventSummary.Load(sender, e, ref WidgetForm, ref dayss, ref displaydomainrole, ref domain, ref result, ref thedomainrole, ref txtdomain, ref days, ref domainrole);
        }
    }
}
