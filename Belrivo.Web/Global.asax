<%@ Application Codebehind="Global.asax.cs" Inherits="Belrivo.Web.MvcApplication" Language="C#" %>
