<%@ Page Language="C#" Inherits="LS.Pages.GetIcons" %>
