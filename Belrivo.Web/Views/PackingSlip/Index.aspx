<%@ Page Title="Packing slips" Language="C#" MasterPageFile="~/Views/Shared/Site.Master" Inherits="System.Web.Mvc.ViewPage<PackingSlipDataList>" %>
<asp:Content ContentPlaceHolderID="TitleContent" runat="server">Packing slips</asp:Content>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h1>Packing slips</h1>
    <form method="get" action="<%= Url.Action("Index") %>">
        Keyword <input type="text" name="keyword" value="<%: Model.Keyword %>" />
        To RMP <%= Html.EditorFor(m => m.ToRMP) %>
        From <input type="date" name="fromDate" value="<%= Model.FromDate.HasValue ? Model.FromDate.Value.ToString("yyyy-MM-dd") : "" %>" />
        To <input type="date" name="toDate" value="<%= Model.ToDate.HasValue ? Model.ToDate.Value.ToString("yyyy-MM-dd") : "" %>" />
        Draft <%= Html.EditorFor(m => m.IsDraft, "YesNo") %>
        <input type="submit" value="Search" />
    </form>
    <p>
        <%= Html.ActionLink("New packing slip", "Edit") %>
        <button onclick="return obtanix.postChecked('<%= Url.Action("Delete") %>', '#list');">Delete selected</button>
    </p>
    <div id="list"><% Html.RenderPartial("List", Model); %></div>
</asp:Content>
