<%@ Page Title="Load-in" Language="C#" MasterPageFile="~/Views/Shared/Site.Master" Inherits="System.Web.Mvc.ViewPage<LoadInModel>" %>
<asp:Content ContentPlaceHolderID="TitleContent" runat="server">Load-in</asp:Content>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h1><%= Model.ID.GetValueOrDefault() == Guid.Empty ? "Record a load-in" : "Edit load-in " + Html.Encode(Model.Code) %></h1>
    <% var controller = (Belrivo.Web.Controllers.LoadInController)ViewContext.Controller; %>
    <% using (Html.BeginForm("Edit", "LoadIn")) { %>
        <%= Html.ValidationSummary() %>
        <%= Html.HiddenFor(m => m.ID) %>
        <p><%= Html.LabelFor(m => m.Code) %> <%= Html.TextBoxFor(m => m.Code) %> <%= Html.ValidationMessageFor(m => m.Code) %></p>
        <p><%= Html.LabelFor(m => m.ClientId) %> <%= Html.DropDownListFor(m => m.ClientId, new SelectList(controller.ClientRepository.GetAll().OrderBy(d => d.Name).ToList(), "ID", "Name", Model.ClientId)) %></p>
        <p><%= Html.LabelFor(m => m.Date) %> <%= Html.TextBoxFor(m => m.Date, "{0:yyyy-MM-dd HH:mm}") %> <%= Html.ValidationMessageFor(m => m.Date) %></p>
        <p><%= Html.LabelFor(m => m.FromLocation) %> <%= Html.EditorFor(m => m.FromLocation) %> <%= Html.ValidationMessageFor(m => m.FromLocation) %></p>
        <p><%= Html.LabelFor(m => m.FromRMP) %> <%= Html.EditorFor(m => m.FromRMP) %> <%= Html.ValidationMessageFor(m => m.FromRMP) %></p>
        <p><%= Html.LabelFor(m => m.TransportCompany) %> <%= Html.TextBoxFor(m => m.TransportCompany) %> <%= Html.ValidationMessageFor(m => m.TransportCompany) %></p>
        <p><%= Html.LabelFor(m => m.VehicleRegistration) %> <%= Html.TextBoxFor(m => m.VehicleRegistration) %> <%= Html.ValidationMessageFor(m => m.VehicleRegistration) %></p>
        <p><%= Html.LabelFor(m => m.ConditionOfVehicle) %> <%= Html.EditorFor(m => m.ConditionOfVehicle) %> <%= Html.ValidationMessageFor(m => m.ConditionOfVehicle) %></p>
        <p><%= Html.LabelFor(m => m.NonConformingProduct) %> <%= Html.EditorFor(m => m.NonConformingProduct) %></p>
        <p><%= Html.LabelFor(m => m.EdIdentification) %> <%= Html.TextBoxFor(m => m.EdIdentification) %></p>
        <p><%= Html.LabelFor(m => m.ExportTo) %> <%= Html.TextBoxFor(m => m.ExportTo) %></p>
        <p><%= Html.LabelFor(m => m.Notes) %><br /><%= Html.TextAreaFor(m => m.Notes, 4, 60, null) %></p>
        <h2>Products</h2>
        <div id="productList"><% Html.RenderPartial("ProductList", controller.LoadInProducts); %></div>
        <p><input type="submit" value="Save" /> <%= Model.ID.GetValueOrDefault() == Guid.Empty ? Html.ActionLink("Back", "RedirectToIndex") : Html.ActionLink("Back", "Details", new { id = Model.ID }) %></p>
    <% } %>
    <h3>Add or change a product line</h3>
    <div id="productEditor"><% Html.RenderPartial("AjaxEditProduct", new LoadInProduct(), new ViewDataDictionary()); %></div>
    <script>
        var loadIn = {
            products: function (data) {
                data = data || {};
                data.CurrentLoadInProducts = $('#CurrentLoadInProducts').val();
                $.post('<%= Url.Action("ProductList") %>', data, function (html) { $('#productList').html(html); });
                return false;
            },
            edit: function (id) {
                $.get('<%= Url.Action("EditProduct") %>', { id: id, CurrentLoadInProducts: $('#CurrentLoadInProducts').val() }, function (html) { $('#productEditor').html(html); });
                return false;
            }
        };
        $('#productEditor').on('submit', 'form', function () { $(this).find('input[name=CurrentLoadInProducts]').val($('#CurrentLoadInProducts').val()); });
        $('#productEditor').on('obtanix:done', 'form', function (e, r) { if (r.success) { loadIn.products(); loadIn.edit(''); } });
    </script>
</asp:Content>
