<%@ Page Language="C#" Inherits="LS.Pages.AntivirusActions" %>
