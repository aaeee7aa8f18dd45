<%@ Page Language="C#" Inherits="LS.Pages.ProductKeysActions" %>
