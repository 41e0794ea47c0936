<%@ Page Language="C#" Inherits="xadmin_chklogin" ContentType="text/html; charset=utf-8" %>
