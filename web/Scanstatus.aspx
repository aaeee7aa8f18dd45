<%@ Page Language="C#" Inherits="LS.Pages.Scanstatus" %>
<div id="scanstatus"><% if (serverdown) { %>Service is down or not responding.<% } else if (Inprogress) { %>In progress<% } else { %>Place in queue: <%= Placeinqueue %><% } %></div>
