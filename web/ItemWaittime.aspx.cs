using System;
using System.Collections.Generic;
using System.Data;

namespace LS.Pages
{
    /// <summary>
    /// The wait times of the scan steps: for each step the values of its columns of tlkpWaittime.
    /// </summary>
    public class ItemWaittime : System.Web.UI.Page
    {
        protected DataTable waittime;
        protected Dictionary<string, string[]> waitinfo = new Dictionary<string, string[]>();

        protected void Page_Load(object sender, EventArgs e)
        {
            LS.CF.ItemWaittime.Load(ref waittime, ref waitinfo);
        }
    }
}
