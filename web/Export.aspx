<%@ Page Language="C#" Inherits="LS.Pages.Export" %>
