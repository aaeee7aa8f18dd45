using System.Web;
using System.Web.SessionState;

namespace LS.Pages
{
    /// <summary>
    /// The AJAX handler of the tabbed dashboard: the query value "action" names the LS.WS.WidgetHandler
    /// method that answers the request.
    /// </summary>
    public class WidgetHandler : IHttpHandler, IRequiresSessionState
    {
        public bool IsReusable { get { return false; } }

        public void ProcessRequest(HttpContext context)
        {
            switch (context.Request.QueryString["action"])
            {
                case "DeleteTabs": LS.WS.WidgetHandler.DeleteTabs(context); break;
                case "AddTabs": LS.WS.WidgetHandler.AddTabs(context); break;
                case "DeleteWidgets": LS.WS.WidgetHandler.DeleteWidgets(context); break;
                case "SaveTemplate": LS.WS.WidgetHandler.SaveTemplate(context); break;
                case "Sort": LS.WS.WidgetHandler.Sort(context); break;
                case "GetWidgets": LS.WS.WidgetHandler.GetWidgets(context); break;
            }
        }
    }
}
