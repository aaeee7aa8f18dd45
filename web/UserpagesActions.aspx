<%@ Page Language="C#" Inherits="LS.Pages.UserpagesActions" %>
