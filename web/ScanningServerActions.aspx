<%@ Page Language="C#" Inherits="LS.Pages.ScanningServerActions" %>
