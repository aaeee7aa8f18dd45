<%@ Page Language="C#" Inherits="LS.Pages.Rescan" %>
