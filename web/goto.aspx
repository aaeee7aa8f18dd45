<%@ Page Language="C#" Inherits="LS.Pages.Goto" %>
