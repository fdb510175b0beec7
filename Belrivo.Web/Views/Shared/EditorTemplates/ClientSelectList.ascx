<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl" %>
<% var id = ViewData.TemplateInfo.GetFullHtmlFieldId("");
   Guid key; Client current = null;
   if (Model != null && Guid.TryParse(Model.ToString(), out key)) { using (var db = Belrivo.Helpers.DbHelper.GetNewDB()) { current = new ClientRepository(db).Get(key); } } %>
<input type="search" id="<%= id %>_search" data-lookup-for="<%= id %>" placeholder="Search clients" />
<select name="<%= ViewData.TemplateInfo.GetFullHtmlFieldName("") %>" id="<%= id %>" data-lookup="<%= Url.Action("ClientList", "WebApi", new { area = "" }) %>">
<option value=""></option>
<% if (current != null) { %><option value="<%= current.ID %>" selected="selected"><%: string.Format("{0} (E:{1},M:{2})", current.Name, current.Email, current.MobilePhone) %></option><% } %>
</select>
