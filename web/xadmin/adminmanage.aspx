<%@ Page Language="C#" Inherits="xadmin_AdminManage" ContentType="text/html; charset=utf-8" %>
<html>
<head><meta charset="utf-8"><title>管理员</title></head>
<body>
<form runat="server"><asp:GridView ID="GV" runat="server" /></form>
<form method="post" action="do.aspx?action=modpwd">
<p>修改密码：编号 <input name="id" size="4"> 旧密码 <input type="password" name="oldpwd"> 新密码 <input type="password" name="newpwd"> <input type="submit" value="修改"></p>
</form>
</body>
</html>
