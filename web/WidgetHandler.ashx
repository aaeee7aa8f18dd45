<%@ WebHandler Language="C#" Class="LS.Pages.WidgetHandler" %>
