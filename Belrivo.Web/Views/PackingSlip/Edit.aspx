<%@ Page Title="Packing slip" Language="C#" MasterPageFile="~/Views/Shared/Site.Master" Inherits="System.Web.Mvc.ViewPage<PackingSlip>" %>
<asp:Content ContentPlaceHolderID="TitleContent" runat="server">Packing slip</asp:Content>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h1><%: Model.ID == Guid.Empty ? "New packing slip" : "Edit packing slip " + Model.Reference %></h1>
    <%= Html.ValidationSummary(false) %>
    <% using (Html.BeginForm("Edit", "PackingSlip")) { %>
    <%= Html.HiddenFor(m => m.ID) %>
    <table>
        <% foreach (var f in new[] { "Reference", "Date", "FromLocation", "FromRMP", "ToLocation", "ToRMP", "AwbNumber" }) { %>
        <tr><th><%= Html.Label(f) %></th><td><%= Html.TextBox(f) %> <%= Html.ValidationMessage(f) %></td></tr>
        <% } %>
    </table>
    <h2>Load-outs</h2>
    <%= Html.ValidationMessage("loadOutId") %>
    <% var args = new RouteValueDictionary { { "template", "LoadOuts" }, { "style", "select" }, { "isPacked", false }, { "toRmp", "" }, { "fromRmp", "" } };
       if (Model.ID != Guid.Empty) args["packingSlipId"] = Model.ID;
       Html.RenderAction("ListBlock", "LoadOut", args); %>
    <input type="submit" value="Save" />
    <% } %>
</asp:Content>
