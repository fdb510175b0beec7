<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl" %>
<% var id = ViewData.TemplateInfo.GetFullHtmlFieldId("") + "_list"; %>
<%= Html.TextBox("", ViewData.TemplateInfo.FormattedModelValue, new { list = id, autocomplete = "off", data_lookup = Url.Action("SupplierList", "WebApi", new { area = "" }), data_lookup_value = "Name" }) %>
<datalist id="<%= id %>"></datalist>
