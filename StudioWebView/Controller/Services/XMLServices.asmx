<%@ WebService Language="C#" Class="StudioWebView.Controller.Services.XMLServices" %>
