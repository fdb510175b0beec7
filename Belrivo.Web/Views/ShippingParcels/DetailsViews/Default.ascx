<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl<Belrivo.DAL.ShippingParcel>" %>
<% if (Model == null) { %>
<p class="parcel">No such parcel.</p>
<% } else { var op = Model.OperatorId.HasValue ? Obtanix.User.MemberUser.GetUser(Model.OperatorId.Value) : null; %>
<dl class="parcel">
    <dt>Barcode</dt><dd><%: Model.Barcode %></dd>
    <dt>Comment</dt><dd><%: Model.Comment %></dd>
    <dt>Colours</dt><dd><%: Model.BgColor %> / <%: Model.FontColor %></dd>
    <dt>Created</dt><dd><%: Model.Created.ToString("yyyy-MM-dd HH:mm") %></dd>
    <dt>Shipped</dt><dd><%: string.Format("{0:yyyy-MM-dd HH:mm}", Model.Shipped) %></dd>
    <dt>Deleted</dt><dd><%: string.Format("{0:yyyy-MM-dd HH:mm}", Model.Deleted) %></dd>
    <dt>Operator</dt><dd><%: op == null ? "" : op.UserName %></dd>
</dl>
<% } %>
