/*
 * Forwards application start, request start, session start and unhandled errors to the same-named
 * methods of LS.WS.Global.
 */
using System;
using System.Web;

namespace LS.Pages
{
    /// <summary>
    /// The application class of Global.asax: forwards its events to LS.WS.Global.
    /// </summary>
    public class GlobalApplication : HttpApplication
    {
        /// <summary>
        /// ASP.NET finds these handlers by their names, so renaming one stops it being called.
        /// </summary>
        protected void Application_Start(object sender, EventArgs e) { LS.WS.Global.Application_Start(sender, e); }
        protected void Application_BeginRequest(object sender, EventArgs e) { LS.WS.Global.Application_BeginRequest(sender, e); }
        protected void Session_Start(object sender, EventArgs e) { LS.WS.Global.Session_Start(sender, e); }
        protected void Application_Error(object sender, EventArgs e) { LS.WS.Global.Application_Error(sender, e); }
    }
}
