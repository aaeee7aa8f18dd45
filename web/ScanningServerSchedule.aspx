<%@ Page Language="C#" Inherits="LS.Pages.ScanningServerSchedule" %>
