<%@ Application Language="C#" Inherits="LS.Pages.GlobalApplication" %>
