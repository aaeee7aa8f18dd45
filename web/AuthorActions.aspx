<%@ Page Language="C#" Inherits="LS.Pages.AuthorActions" %>
