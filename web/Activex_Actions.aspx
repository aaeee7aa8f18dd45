<%@ Page Language="C#" Inherits="LS.Pages.Activex_Actions" %>
