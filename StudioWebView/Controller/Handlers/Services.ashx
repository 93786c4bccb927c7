<%@ WebHandler Language="C#" Class="StudioWebView.Controller.Handlers.Services" %>
