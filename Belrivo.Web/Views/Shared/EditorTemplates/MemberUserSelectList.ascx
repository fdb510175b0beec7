<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl" %>
<% var id = ViewData.TemplateInfo.GetFullHtmlFieldId("");
   Guid key; Obtanix.User.MemberUser current = null;
   if (Model != null && Guid.TryParse(Model.ToString(), out key)) { current = Obtanix.User.MemberUser.GetUser(key); } %>
<input type="search" id="<%= id %>_search" data-lookup-for="<%= id %>" placeholder="Search staff" />
<select name="<%= ViewData.TemplateInfo.GetFullHtmlFieldName("") %>" id="<%= id %>" data-lookup="<%= Url.Action("MemberUserList", "WebApi", new { area = "" }) %>">
<option value=""></option>
<% if (current != null) { %><option value="<%= current.ProviderUserKey %>" selected="selected"><%: current.GetFullName("{FIRST} {LAST}") + " (" + current.UserName + ")" %></option><% } %>
</select>
