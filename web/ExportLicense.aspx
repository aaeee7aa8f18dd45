<%@ Page Language="C#" Inherits="LS.Pages.ExportLicense" %>
