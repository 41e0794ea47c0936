<%@ Page Language="C#" Inherits="xadmin_Do" ContentType="text/html; charset=utf-8" %>
