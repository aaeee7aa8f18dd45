<%@ Page Language="C#" Inherits="LS.Pages.Ping" %>
