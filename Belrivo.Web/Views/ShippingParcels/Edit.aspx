<%@ Page Title="Shipping parcel" Language="C#" MasterPageFile="~/Views/Shared/Site.Master" Inherits="System.Web.Mvc.ViewPage<Belrivo.DAL.ShippingParcel>" %>
<asp:Content ContentPlaceHolderID="TitleContent" runat="server">Shipping parcel</asp:Content>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h1><%: Model.ID == Guid.Empty ? "New parcel" : "Parcel " + Model.Barcode %></h1>
    <% using (Html.BeginForm()) { %>
        <%= Html.ValidationSummary() %>
        <%= Html.HiddenFor(m => m.ID) %>
        <p><%= Html.LabelFor(m => m.Barcode) %> <%= Html.TextBoxFor(m => m.Barcode) %> <%= Html.ValidationMessageFor(m => m.Barcode) %></p>
        <p><%= Html.LabelFor(m => m.Comment) %> <%= Html.TextAreaFor(m => m.Comment) %></p>
        <p><%= Html.LabelFor(m => m.BgColor) %> <%= Html.TextBoxFor(m => m.BgColor) %>
            <%= Html.LabelFor(m => m.FontColor) %> <%= Html.TextBoxFor(m => m.FontColor) %></p>
        <p><%= Html.LabelFor(m => m.Shipped) %> <%= Html.TextBoxFor(m => m.Shipped, "{0:yyyy-MM-dd HH:mm}") %></p>
        <p><%= Html.LabelFor(m => m.OperatorId) %> <%= Html.EditorFor(m => m.OperatorId) %></p>
        <% if (Model.ID != Guid.Empty) { %>
        <p>Created <%: Model.Created.ToString("yyyy-MM-dd HH:mm") %><%: Model.IsDeleted ? ", deleted " + string.Format("{0:yyyy-MM-dd HH:mm}", Model.Deleted) : "" %></p>
        <% } %>
        <p><input type="submit" value="Save" /> <%= Html.ActionLink("Back to the list", "RedirectToIndex") %></p>
    <% } %>
</asp:Content>
