<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl<ClientTransferDataList>" %>
<% var args = ViewBag.BlockArgs as FieldListBlockArgs;
   var select = args != null && args.Style == "select";
   var posted = (Request.Form.GetValues("LoadOutIds") ?? new string[0]).ToList(); %>
<table class="load-outs">
    <tr><% if (select) { %><th></th><% } %><th>Load-out</th><th>Dispatch date</th><th>Client</th><th>Destination</th><th>To RMP</th><th>Status</th></tr>
    <% foreach (var item in Model.Items) { %>
    <tr>
        <% if (select) { %><td><input type="checkbox" name="LoadOutIds" value="<%= item.ID %>"<%= (Request.HttpMethod == "POST" ? posted.Contains(item.ID.ToString()) : item.PackingSlipId != null) ? " checked=\"checked\"" : "" %> /></td><% } %>
        <td><%= Html.ActionLink(item.Code, "Details", "LoadOut", new { id = item.ID }, null) %></td>
        <td><%= item.Date.ToString("dd/MM/yyyy HH:mm") %></td>
        <td><%: item.Client == null ? "" : item.Client.Name %></td>
        <td><%: item.ToLocation %></td>
        <td><%: item.ToRMP %></td>
        <td><%= item.IsDraft ? "Draft" : "Completed" %></td>
    </tr>
    <% } %>
</table>
<% if (Model.PackingSlip != null && !select) { %><p><%= Model.Total %> load-out(s) on packing slip <%: Model.PackingSlip.Reference %></p><% } %>
