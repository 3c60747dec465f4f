<%@ Application Codebehind="src\Global.asax.cs" Inherits="BriroRen.WebApiApplication" Language="C#" %>
