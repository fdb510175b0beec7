<%@ Page Title="Load-out" Language="C#" MasterPageFile="~/Views/Shared/Site.Master" Inherits="System.Web.Mvc.ViewPage<LoadOutModel>" %>
<asp:Content ContentPlaceHolderID="TitleContent" runat="server">Load-out</asp:Content>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <% var ctl = (Belrivo.Web.Controllers.LoadOutController)ViewContext.Controller;
       var chosen = Obtanix.Common.Utility.ToGuids(Model.LoadInId, ",", true).ToList();
       var loadIns = ctl.ClientTransferRepository.Find(isDraft: false, isLoadOut: false, hasRemaining: true).ToList();
       loadIns.AddRange(ctl.ClientTransferRepository.Find(ids: chosen).ToList().Where(d => !loadIns.Contains(d))); %>
    <h1><%: Model.ID.HasValue && Model.ID != Guid.Empty ? "Edit load-out " + Model.Code : "Record a load-out" %></h1>
    <%= Html.ValidationSummary(false) %>
    <% using (Html.BeginForm("Edit", "LoadOut")) { %>
    <%= Html.HiddenFor(m => m.ID) %>
    <table>
        <tr><th><%= Html.LabelFor(m => m.LoadInId) %></th><td>
            <%= Html.HiddenFor(m => m.LoadInId) %>
            <select multiple="multiple" id="loadInPick" size="5">
            <% foreach (var d in loadIns) { %><option value="<%= d.ID %>"<%= chosen.Contains(d.ID) ? " selected=\"selected\"" : "" %>><%: d.Code %> - <%: d.Client.Name %> (<%= d.Date.ToString("dd/MM/yyyy") %>)</option><% } %>
            </select> <%= Html.ValidationMessageFor(m => m.LoadInId) %></td></tr>
        <tr><th><%= Html.LabelFor(m => m.ClientId) %></th><td><%= Html.EditorFor(m => m.ClientId, "ClientSelectList") %> <%= Html.ValidationMessageFor(m => m.ClientId) %></td></tr>
        <% foreach (var f in new[] { "Code", "Date", "ToLocation", "ToRMP", "TransportCompany", "VehicleRegistration", "ConditionOfVehicle", "NonConformingProduct", "ContainerNumber", "SealNumber", "CanNumber", "AwbNumber", "EdIdentification", "ExportTo", "Notes" }) { %>
        <tr><th><%= Html.Label(f) %></th><td><%= Html.Editor(f) %> <%= Html.ValidationMessage(f) %></td></tr>
        <% } %>
    </table>
    <h2>Products</h2>
    <div id="productList"><% Html.RenderPartial("ProductList", ctl.LoadOutProducts); %></div>
    <p>
        <button type="button" onclick="return takeAll();">Take all stock of the chosen load-ins</button>
        <button type="button" onclick="return productList('clear=true');">Remove all lines</button>
    </p>
    <input type="submit" value="Save" />
    <% } %>
    <h3>Add or change a product line</h3>
    <div id="editProduct"><% Html.RenderPartial("AjaxEditProduct", new LoadOutProduct(), new ViewDataDictionary { { "loadInId", Model.LoadInId } }); %></div>
    <script>
        function productList(args, done) {
            $.post('<%= Url.Action("ProductList") %>?' + args, { CurrentLoadOutProducts: $('#CurrentLoadOutProducts').val() }, function (h) { $('#productList').html(h); if (done) done(); });
            return false;
        }
        function takeAll() {
            var ids = $('#LoadInId').val().split(',');
            (function next() { var id = ids.shift(); if (id) productList('setAllInLoadInId=' + id, next); })();
            return false;
        }
        function editLine(id) {
            var data = { CurrentLoadOutProducts: $('#CurrentLoadOutProducts').val(), loadInId: $('#LoadInId').val() };
            if (id) data.id = id;
            $.get('<%= Url.Action("EditProduct") %>', data, function (h) { $('#editProduct').html(h); });
            return false;
        }
        $('#loadInPick').change(function () { $('#LoadInId').val(($(this).val() || []).join(',')); editLine(''); });
        $('#editProduct').on('submit', 'form', function () {
            $(this).find('[name=CurrentLoadOutProducts]').val($('#CurrentLoadOutProducts').val());
            $(this).find('[name=loadInId]').val($('#LoadInId').val());
        }).on('obtanix:done', 'form', function (e, r) { if (r.success) productList('', function () { editLine(''); }); });
    </script>
</asp:Content>
