/*
 * Form model for the editable templates of a transfer print: header, body, footer and two common
 * blocks, each shown as a multiline "Editor" field. Only Body is required. The others set
 * ConvertEmptyStringToNull to false, so a field the user clears binds as an empty string instead
 * of null.
 */
using System.Data.Entity.Spatial;
using System.Web;
using System.Web.Mvc;
using Belrivo.ClientSystem.Models;
using Obtanix.Web.Mvc;
using Microsoft.AspNet.Identity.EntityFramework;
using System.ComponentModel.DataAnnotations;
using Obtanix.Common;
using Belrivo.DAL;
using HtmlAgilityPack;

namespace Belrivo.Web.Areas.Manage.Models
{
  public class TransferPrintTemplateModel
  {
    [Display(Name = "Header template")]
    [DataType(DataType.MultilineText)]
    [UIHint("Editor")]
    [DisplayFormat(ConvertEmptyStringToNull = false)]
    public string Header { get; set; }

    [Display(Name = "Body template")]
    [DataType(DataType.MultilineText)]
    [Required]
    [UIHint("Editor")]
    public string Body { get; set; }

    [Display(Name = "Footer template")]
    [DataType(DataType.MultilineText)]
    [UIHint("Editor")]
    [DisplayFormat(ConvertEmptyStringToNull = false)]
    public string Footer { get; set; }

    [Display(Name = "Common block 1 template")]
    [DataType(DataType.MultilineText)]
    [UIHint("Editor")]
    [DisplayFormat(ConvertEmptyStringToNull = false)]
    public string CommonBlock1 { get; set; }

    [Display(Name = "Common block 2 template")]
    [DataType(DataType.MultilineText)]
    [UIHint("Editor")]
    [DisplayFormat(ConvertEmptyStringToNull = false)]
    public string CommonBlock2 { get; set; }
  }
}
