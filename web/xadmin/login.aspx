<%@ Page Language="C#" Inherits="xadmin_Login" ContentType="text/html; charset=utf-8" %>
<html>
<head>
<meta charset="utf-8">
<title>管理登录</title>
<script>
// 提交前先对照 ../Getcheckcode.aspx 取得的验证码
function chk(f) {
    var x = new XMLHttpRequest();
    x.open("GET", "../Getcheckcode.aspx?" + Math.random(), false);
    x.send();
    if (x.responseText != f.checkcode.value.toUpperCase()) {
        alert("验证码错误！");
        return false;
    }
    return true;
}
</script>
</head>
<body>
<form method="post" action="chklogin.aspx" onsubmit="return chk(this)">
<p>用户名 <input name="username"></p>
<p>密码 <input type="password" name="password"></p>
<p>验证码 <input name="checkcode" size="4"> <img src="../checkcode.aspx?<%= DateTime.Now.Ticks %>" onclick="this.src='../checkcode.aspx?'+Math.random()" alt="验证码"></p>
<p><input type="submit" value="登录"></p>
</form>
</body>
</html>
