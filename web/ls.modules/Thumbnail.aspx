<%@ Page Language="C#" Inherits="LS.Pages.Thumbnail" %>
