<%@ Page Language="C#" Inherits="LS.Pages.UpdateConfig" %>
