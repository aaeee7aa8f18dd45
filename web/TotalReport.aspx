<%@ Page Language="C#" Inherits="LS.Pages.TotalReport" %>
