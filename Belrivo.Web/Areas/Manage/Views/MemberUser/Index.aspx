<%@ Page Title="Staff" Language="C#" MasterPageFile="~/Views/Shared/Site.Master" Inherits="System.Web.Mvc.ViewPage<Belrivo.Web.Areas.Manage.Models.MemberUserDataList>" %>
<asp:Content ContentPlaceHolderID="TitleContent" runat="server">Staff</asp:Content>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h1>Staff</h1>
    <form method="get" action="<%= Url.Action("Index") %>">
        <input type="text" name="keyword" value="<%: Model.Keyword %>" />
        <input type="text" name="pageSize" value="<%= Model.PageSize %>" size="3" />
        <input type="submit" value="Search" />
    </form>
    <p>
        <%= Html.ActionLink("Add employee", "Edit") %>
        <button onclick="return obtanix.postChecked('<%= Url.Action("Delete") %>', '#list');">Delete selected</button>
        <button onclick="return obtanix.postChecked('<%= Url.Action("LockOut") %>', '#list');">Lock out selected</button>
        <button onclick="return obtanix.postChecked('<%= Url.Action("LockOut") %>', '#list', 'lockOut=false');">Unlock selected</button>
    </p>
    <div id="list"><% Html.RenderPartial("List", Model); %></div>
</asp:Content>
