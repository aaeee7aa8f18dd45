<%@ Page Language="C#" Inherits="LS.Pages.ScanningQueueActions" %>
