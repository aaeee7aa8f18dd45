<%@ Page Language="C#" Inherits="LS.Pages.Credentialsactions" %>
<!DOCTYPE html>
<html>
<head><title>Credential</title></head>
<body>
<form id="form1" runat="server">
  <h3 id="panel1header" runat="server">Credential</h3>
  <label>User name / address <input type="text" id="username" runat="server" /></label>
  <div id="cred1holder" runat="server"><label>Password <input type="password" name="credpassword" /></label></div>
  <label>Address <input type="text" name="ipadd" /></label>
  <label>Password <input type="password" name="password" /></label>
  <label>Type <input type="text" name="typecred" /></label>
  <input type="submit" value="Save" />
</form>
</body>
</html>
