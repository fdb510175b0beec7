<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl" %>
<ul id="shortcut-list">
    <li><%= Html.ActionLink("Record a load-in", "Edit", "LoadIn") %></li>
    <li><%= Html.ActionLink("Record a load-out", "Edit", "LoadOut") %></li>
    <li><%= Html.ActionLink("Record a local transfer", "Edit", "LocalTransfer") %></li>
    <li><%= Html.ActionLink("New packing slip", "Edit", "PackingSlip") %></li>
    <li><%= Html.ActionLink("Shipping parcels", "Index", "ShippingParcels") %></li>
</ul>
