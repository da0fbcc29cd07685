<%@ WebService Language="C#" Class="WebserviceDeLantanex.WebserviceDeLantanex" %>
