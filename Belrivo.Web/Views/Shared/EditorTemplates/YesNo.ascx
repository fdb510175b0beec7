<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl" %>
<% var value = Model == null ? "" : Model.ToString().ToLowerInvariant(); %>
<select name="<%= ViewData.TemplateInfo.GetFullHtmlFieldName("") %>" id="<%= ViewData.TemplateInfo.GetFullHtmlFieldId("") %>">
<% if (ViewData.ModelMetadata.IsNullableValueType) { %><option value=""></option><% } %>
<option value="true"<%= value == "true" ? " selected=\"selected\"" : "" %>>Yes</option>
<option value="false"<%= value == "false" ? " selected=\"selected\"" : "" %>>No</option>
</select>
