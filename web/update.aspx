<%@ Page Language="C#" Inherits="update" %>
