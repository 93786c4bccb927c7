<%@ Application Language="C#" Inherits="StudioWebView.Global" %>
