using System.Web;

namespace LS.CF
{
	public static partial class ScanningMethods
	{
		/// <summary>
		/// The page posts back when another scan server is picked: its settings are shown for that
		/// server, or for the first listed one when none is posted.
		/// </summary>
		static void ProcessPostBack()
		{
			HttpContext context = HttpContext.Current;
			string scanserver = context.Request["scanserver"];
			context.Response.Redirect(context.Request.Path + (scanserver == null ? string.Empty : "?scanserver=" + HttpUtility.UrlEncode(scanserver)));
		}
	}
}
