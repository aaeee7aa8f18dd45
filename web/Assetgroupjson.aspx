<%@ Page Language="C#" Inherits="LS.Pages.Assetgroupjson" %>
