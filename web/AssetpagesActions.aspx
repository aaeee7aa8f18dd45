<%@ Page Language="C#" Inherits="LS.Pages.AssetpagesActions" %>
