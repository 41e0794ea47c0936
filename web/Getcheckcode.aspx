<%@ Page Language="C#" Inherits="Getcheckcode" ContentType="text/html; charset=gb2312" %>
