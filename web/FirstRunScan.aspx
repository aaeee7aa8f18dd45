<%@ Page Language="C#" Inherits="LS.Pages.FirstRunScan" %>
<div id="scanstatus"><% if (serverdown) { %>Service is down or not responding.<% } else if (inprogress) { %>In progress<% } else { %>Place in queue: <%= placeinqueue %><% } %></div>
