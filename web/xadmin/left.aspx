<%@ Page Language="C#" Inherits="xadmin_Left" ContentType="text/html; charset=utf-8" %>
<html>
<head><meta charset="utf-8"><title>菜单</title></head>
<body>
<p><a href="do.aspx?action=admin_updateindex" target="main">更新首页</a></p>
<p><a href="do.aspx?action=admin_updateshort" target="main">更新简要页</a></p>
<p><a href="do.aspx?action=admin_updatedetail" target="main">更新详细页</a></p>
<p><a href="adminmanage.aspx" target="main">管理员</a></p>
<p><a href="do.aspx?action=logout" target="_top">退出</a></p>
</body>
</html>
