// Part of the ActiveQueryBuilder stand-in: the web controls the console's pages hold. The builder control
// is a text box of the query's SQL; a changed text posted back updates the query and raises SQLUpdated.
using System.Collections.Specialized;
using System.Web;
using System.Web.UI;

namespace ActiveDatabaseSoftware.ActiveQueryBuilder.Web.Control
{
    public class QueryBuilderControl : System.Web.UI.Control, IPostBackDataHandler
    {
        readonly QueryBuilder builder = new QueryBuilder();

        public QueryBuilder QueryBuilder { get { return builder; } }

        public bool LoadPostData(string postDataKey, NameValueCollection postCollection)
        {
            string posted = postCollection[postDataKey];
            if (posted == null) return false;
            builder.SQL = posted;
            return posted != (string)ViewState["SQL"];
        }

        public void RaisePostDataChangedEvent()
        {
            builder.ActiveSubQuery.ActiveUnionSubquery.NotifySQLUpdated();
        }

        protected override void OnPreRender(System.EventArgs e)
        {
            ViewState["SQL"] = builder.SQL;
            base.OnPreRender(e);
        }

        protected override void Render(HtmlTextWriter writer)
        {
            writer.Write("<textarea id=\"" + ClientID + "\" name=\"" + UniqueID + "\" rows=\"12\" cols=\"100\">" + HttpUtility.HtmlEncode(builder.SQL) + "</textarea>");
        }
    }
}

namespace ActiveDatabaseSoftware.ActiveQueryBuilder.Web.Server
{
    /// <summary>The line under the builder that shows its message.</summary>
    public class StatusBar : System.Web.UI.Control
    {
        public string Message { get; set; }

        protected override void Render(HtmlTextWriter writer)
        {
            writer.Write("<div id=\"" + ClientID + "\">" + HttpUtility.HtmlEncode(Message) + "</div>");
        }
    }
}
