<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl<ClientTransferDataList>" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>Inventory count</title></head>
<body>
<p>Dear <%: Model.Client.Name %>,</p>
<p>Here is your inventory count at Belrivo.</p>
<% Html.RenderPartial("~/Views/Transfer/Blocks/InventoryCount.ascx", Model); %>
</body>
</html>
