<%@ Page Language="C#" Inherits="LS.Pages.BookmarksWidget" %>
<form id="WidgetForm" runat="server">
  <ul id="bookmarks"><% foreach (var item in bookmarks.Elements("item")) { %><li><a href="<%: item.Element("url").Value %>"><%: item.Element("name").Value %></a></li><% } %></ul>
  <asp:HiddenField ID="nrBookmarks" runat="server" />
</form>
