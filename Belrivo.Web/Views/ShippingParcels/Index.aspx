<%@ Page Title="Shipping parcels" Language="C#" MasterPageFile="~/Views/Shared/Site.Master" Inherits="System.Web.Mvc.ViewPage<ShippingParcelDataList>" %>
<asp:Content ContentPlaceHolderID="TitleContent" runat="server">Shipping parcels</asp:Content>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h1>Shipping parcels</h1>
    <form method="get" action="<%= Url.Action("Index") %>">
        <input type="hidden" name="orderBy" value="<%: Model.OrderBy %>" />
        <p>Keyword <input type="text" name="keyword" value="<%: Model.Keyword %>" />
            Barcode <input type="text" name="Barcode" value="<%: Model.Barcode %>" />
            <%= Html.LabelFor(m => m.OperatorId) %> <%= Html.EditorFor(m => m.OperatorId) %>
            Page size <input type="text" name="pageSize" value="<%= Model.PageSize %>" size="4" /></p>
        <p>Created on <input type="text" name="CreatedDate" value="<%: string.Format("{0:yyyy-MM-dd}", Model.CreatedDate) %>" />
            from <input type="text" name="StartCreatedTime" value="<%: string.Format("{0:yyyy-MM-dd HH:mm}", Model.StartCreatedTime) %>" />
            to <input type="text" name="EndCreatedTime" value="<%: string.Format("{0:yyyy-MM-dd HH:mm}", Model.EndCreatedTime) %>" /></p>
        <p>Shipped <select name="IsShipped"><option value=""></option><option value="true"<%= Model.IsShipped == true ? " selected" : "" %>>Yes</option><option value="false"<%= Model.IsShipped == false ? " selected" : "" %>>No</option></select>
            on <input type="text" name="ShippedDate" value="<%: string.Format("{0:yyyy-MM-dd}", Model.ShippedDate) %>" />
            from <input type="text" name="StartShippedTime" value="<%: string.Format("{0:yyyy-MM-dd HH:mm}", Model.StartShippedTime) %>" />
            to <input type="text" name="EndShippedTime" value="<%: string.Format("{0:yyyy-MM-dd HH:mm}", Model.EndShippedTime) %>" /></p>
        <p>Deleted <select name="IsDeleted"><option value=""></option><option value="true"<%= Model.IsDeleted == true ? " selected" : "" %>>Yes</option><option value="false"<%= Model.IsDeleted == false ? " selected" : "" %>>No</option></select>
            on <input type="text" name="DeletedDate" value="<%: string.Format("{0:yyyy-MM-dd}", Model.DeletedDate) %>" />
            from <input type="text" name="StartDeletedTime" value="<%: string.Format("{0:yyyy-MM-dd HH:mm}", Model.StartDeletedTime) %>" />
            to <input type="text" name="EndDeletedTime" value="<%: string.Format("{0:yyyy-MM-dd HH:mm}", Model.EndDeletedTime) %>" /></p>
        <p><input type="submit" value="Filter" /> <%= Html.ActionLink("Clear", "Index") %></p>
    </form>
    <p><%= Html.ActionLink("New parcel", "Edit") %>
        <button onclick="return obtanix.postChecked('<%= Url.Action("Delete") %>', '#list');">Delete selected</button>
        <button onclick="return confirm('Delete for good?') &amp;&amp; obtanix.postChecked('<%= Url.Action("Delete") %>', '#list', 'physical=true');">Delete selected physically</button>
        <button onclick="return obtanix.postChecked('<%= Url.Action("Restore") %>', '#list');">Restore selected</button></p>
    <form method="post" action="<%= Url.Action("Import", new { view = "Default" }) %>" enctype="multipart/form-data">
        <p>Import parcels (.csv, .xlsx) <input type="file" name="file" />
            <label><input type="checkbox" name="AutoMerge" value="true" /> Merge known barcodes</label>
            <input type="submit" value="Import" /></p>
    </form>
    <div id="list"><% Html.RenderPartial("List", Model); %></div>
</asp:Content>
