<%@ Page Language="C#" Inherits="LS.Pages.ReportListActions" %>
