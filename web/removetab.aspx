<%@ Page Language="C#" Inherits="LS.Pages.RemoveTab" %>
