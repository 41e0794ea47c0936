<%@ Page Language="C#" Inherits="xadmin_Main" ContentType="text/html; charset=utf-8" %>
<html>
<head><meta charset="utf-8"><title>管理</title></head>
<frameset cols="180,*">
<frame src="left.aspx" name="left">
<frame src="do.aspx?action=admin_default" name="main">
</frameset>
</html>
