<%@ Page Language="C#" Inherits="LS.Pages.AssetMapping" %>
