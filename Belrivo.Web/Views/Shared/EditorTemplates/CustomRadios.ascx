<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl" %>
<% foreach (var item in ExtendedHtmlHelper.GetConfig().Get(ViewData.ModelMetadata.PropertyName).ToSelectItemList(Model == null ? "" : Model.ToString())) { %>
<label><%= Html.RadioButton("", item.Value, item.Selected, new { id = ViewData.TemplateInfo.GetFullHtmlFieldId(item.Value) }) %> <%: item.Text %></label>
<% } %>
