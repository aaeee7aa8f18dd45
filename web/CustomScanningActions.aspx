<%@ Page Language="C#" Inherits="LS.Pages.CustomScanningActions" %>
