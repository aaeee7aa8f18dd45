<%@ Page Language="C#" Inherits="LS.Pages.ItemwaitTimeActions" %>
