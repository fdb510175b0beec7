<%@ Page Title="Database backups" Language="C#" MasterPageFile="~/Views/Shared/Site.Master" Inherits="System.Web.Mvc.ViewPage<Belrivo.Web.Areas.Manage.Models.DatabaseBackupDataList>" %>
<asp:Content ContentPlaceHolderID="TitleContent" runat="server">Database backups</asp:Content>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h1>Database backups</h1>
    <p>
        <%= Html.ActionLink("Back up now", "Backup") %>
        <button onclick="return obtanix.postChecked('<%= Url.Action("Delete") %>', '#list');">Delete selected</button>
    </p>
    <div id="list"><% Html.RenderPartial("List", Model); %></div>
</asp:Content>
