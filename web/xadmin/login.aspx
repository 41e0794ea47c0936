<%@ Page Language="C#" Inherits="xadmin_Login" ContentType="text/html; charset=utf-8" %>
<html>
<head>
<meta charset="utf-8">
<title>管理登录</title>
<script>
// 提交前先由 ../Getcheckcode.aspx 对照验证码：相符时答 1
function chk(f) {
    var x = new XMLHttpRequest();
    x.open("GET", "../Getcheckcode.aspx?" + encodeURIComponent(f.checkcode.value), false);
    x.send();
    if (x.responseText != "1") {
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
