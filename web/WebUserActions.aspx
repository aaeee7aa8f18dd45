<%@ Page Language="C#" Inherits="LS.Pages.WebUserActions" %>
