<%@ Page Language="C#" Inherits="checkcode" %>
