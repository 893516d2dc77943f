<%@ Application Codebehind="Global.asax.cs" Inherits="MPPAWebServices.WebApiApplication" Language="C#" %>
