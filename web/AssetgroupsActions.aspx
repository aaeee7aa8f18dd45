<%@ Page Language="C#" Inherits="LS.Pages.AssetgroupsActions" %>
