<%@ Page Title="Load-outs" Language="C#" MasterPageFile="~/Views/Shared/Site.Master" Inherits="System.Web.Mvc.ViewPage<ClientTransferDataList>" %>
<asp:Content ContentPlaceHolderID="TitleContent" runat="server">Load-outs</asp:Content>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h1>Load-outs</h1>
    <form method="get" action="<%= Url.Action("Index") %>">
        Keyword <input type="text" name="keyword" value="<%: Model.Keyword %>" />
        Client <%= Html.EditorFor(m => m.ClientId, "ClientSelectList") %>
        From <input type="date" name="fromDate" value="<%= Model.FromDate.HasValue ? Model.FromDate.Value.ToString("yyyy-MM-dd") : "" %>" />
        To <input type="date" name="toDate" value="<%= Model.ToDate.HasValue ? Model.ToDate.Value.ToString("yyyy-MM-dd") : "" %>" />
        To RMP <%= Html.EditorFor(m => m.ToRMP) %>
        Packed <%= Html.EditorFor(m => m.IsPacked, "YesNo") %>
        Draft <%= Html.EditorFor(m => m.IsDraft, "YesNo") %>
        Batch code <input type="text" name="batchCode" value="<%: Model.BatchCode %>" />
        <% if (Model.BatchId.HasValue) { %><input type="hidden" name="batchId" value="<%= Model.BatchId %>" /><% } %>
        <input type="submit" value="Search" />
    </form>
    <p>
        <%= Html.ActionLink("Record a load-out", "Edit") %>
        Packing slip reference <input type="text" id="packReference" />
        <button onclick="return obtanix.postChecked('<%= Url.Action("Packing") %>', '#list', 'reference=' + encodeURIComponent($('#packReference').val()));">Pack selected</button>
        <button onclick="return obtanix.postChecked('<%= Url.Action("Packing") %>', '#list', 'remove=true');">Unpack selected</button>
        <button onclick="return obtanix.postChecked('<%= Url.Action("Delete") %>', '#list');">Delete selected</button>
    </p>
    <div id="list"><% Html.RenderPartial("List", Model); %></div>
</asp:Content>
