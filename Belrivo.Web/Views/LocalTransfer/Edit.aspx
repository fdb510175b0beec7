<%@ Page Title="Local transfer" Language="C#" MasterPageFile="~/Views/Shared/Site.Master" Inherits="System.Web.Mvc.ViewPage<LocalTransferModel>" %>
<asp:Content ContentPlaceHolderID="TitleContent" runat="server">Local transfer</asp:Content>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <% var ctl = (Belrivo.Web.Controllers.LocalTransferController)ViewContext.Controller;
       var chosen = Obtanix.Common.Utility.ToGuids(Model.LoadInId, ",", true).ToList();
       var loadIns = ctl.ClientTransferRepository.Find(isDraft: false, isLoadOut: false, hasRemaining: true).ToList();
       loadIns.AddRange(ctl.ClientTransferRepository.Find(ids: chosen).ToList().Where(d => !loadIns.Contains(d))); %>
    <h1><%: Model.ID.HasValue && Model.ID != Guid.Empty ? "Edit local transfer " + Model.Code : "Record a local transfer" %></h1>
    <% using (Html.BeginForm("Edit", "LocalTransfer")) { %>
    <%= Html.ValidationSummary() %>
    <%= Html.HiddenFor(m => m.ID) %>
    <%= Html.HiddenFor(m => m.ToID) %>
    <table>
        <tr><th><%= Html.LabelFor(m => m.Code) %></th><td><%= Html.TextBoxFor(m => m.Code) %> <%= Html.ValidationMessageFor(m => m.Code) %></td></tr>
        <tr><th><%= Html.LabelFor(m => m.ClientId) %></th><td><%= Html.EditorFor(m => m.ClientId, "ClientSelectList") %> <%= Html.ValidationMessageFor(m => m.ClientId) %></td></tr>
        <tr><th><%= Html.LabelFor(m => m.LoadInId) %></th><td>
            <%= Html.HiddenFor(m => m.LoadInId) %>
            <select multiple="multiple" id="loadInPick" size="5">
            <% foreach (var d in loadIns) { %><option value="<%= d.ID %>"<%= chosen.Contains(d.ID) ? " selected=\"selected\"" : "" %>><%: d.Code %> - <%: d.Client.Name %> (<%= d.Date.ToString("dd/MM/yyyy") %>)</option><% } %>
            </select> <%= Html.ValidationMessageFor(m => m.LoadInId) %></td></tr>
        <tr><th><%= Html.LabelFor(m => m.ToClientId) %></th><td><%= Html.EditorFor(m => m.ToClientId, "ClientSelectList") %> <%= Html.ValidationMessageFor(m => m.ToClientId) %></td></tr>
        <tr><th><%= Html.LabelFor(m => m.Date) %></th><td><%= Html.TextBoxFor(m => m.Date, "{0:yyyy-MM-dd HH:mm:ss}") %> <%= Html.ValidationMessageFor(m => m.Date) %></td></tr>
        <tr><th><%= Html.LabelFor(m => m.Notes) %></th><td><%= Html.TextAreaFor(m => m.Notes) %></td></tr>
    </table>
    <h2>Products</h2>
    <div id="productList"><% Html.RenderPartial("ProductList", ctl.TransferProducts); %></div>
    <p>
        <button type="button" onclick="return takeAll();">Take all stock of the chosen load-ins</button>
        <button type="button" onclick="return productList('clear=true');">Remove all lines</button>
    </p>
    <input type="submit" value="Save" /> <%= Html.ActionLink("Back to the list", "RedirectToIndex") %>
    <% } %>
    <h3>Add or change a product line</h3>
    <div id="editProduct"><% Html.RenderPartial("AjaxEditProduct", new LocalTransferProduct(), new ViewDataDictionary { { "loadInId", Model.LoadInId } }); %></div>
    <script>
        function productList(args, done) {
            $.post('<%= Url.Action("ProductList") %>?' + args, { CurrentTransferProducts: $('#CurrentTransferProducts').val() }, function (h) { $('#productList').html(h); if (done) done(); });
            return false;
        }
        function takeAll() {
            var ids = $('#LoadInId').val().split(',');
            (function next() { var id = ids.shift(); if (id) productList('setAllInLoadInId=' + id, next); })();
            return false;
        }
        function editLine(id) {
            $.get('<%= Url.Action("EditProduct") %>', { id: id, CurrentTransferProducts: $('#CurrentTransferProducts').val(), loadInId: $('#LoadInId').val() }, function (h) { $('#editProduct').html(h); });
            return false;
        }
        $('#loadInPick').change(function () { $('#LoadInId').val(($(this).val() || []).join(',')); editLine(''); });
        $('#editProduct').on('submit', 'form', function () {
            $(this).find('[name=CurrentTransferProducts]').val($('#CurrentTransferProducts').val());
            $(this).find('[name=loadInId]').val($('#LoadInId').val());
        }).on('obtanix:done', 'form', function (e, r) { if (r.success) productList('', function () { editLine(''); }); });
    </script>
</asp:Content>
