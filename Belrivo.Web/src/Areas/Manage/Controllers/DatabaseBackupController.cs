/*
 * Administrator-only listing, creation, deletion and restoring of database backup files kept in
 * the directory named by DatabaseBackupDir in BelrivoConfig. Each backup's details live only in
 * its file name, built from BackupFileNameFormat as timestamp#operator#note.bak. Index parses
 * those names back into DatabaseBackup items, and Delete and Restore find a file by its timestamp
 * with a wildcard pattern, so the timestamp works as the backup's id. Index and RedirectToIndex
 * share the cached list arguments as in the other Manage controllers.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using Belrivo.Web.Controllers;
using Obtanix.Common;
using Obtanix.User;
using Obtanix.Web.Mvc;
using Belrivo.Configuration;
using Obtanix.Configuration;
using Belrivo.Web.Areas.Manage.Models;
using Obtanix.IO;
using Obtanix.Localization;

namespace Belrivo.Web.Areas.Manage.Controllers
{
  [Authorize(Roles = "Administrator")]
  public class DatabaseBackupController : BelrivoControllerBase
  {
    private const string _preKey = "DatabaseBackup_";
    private static readonly string[] _listKeys = ObtanixControllerBase.listKeys.ToArray();

    public ActionResult Index()
    {
      Response.Expires = 0;
      CacheArgs(_preKey, _listKeys);
      var model = new DatabaseBackupDataList();
      var dir = Server.MapPath(ConfigurationSectionBase<BelrivoConfig>.Current.DatabaseBackupDir);
      // Creates the folder on first use so GetFiles does not fail; this does nothing when the
      // folder already exists.
      Directory.CreateDirectory(dir);
      model.FillData(Directory.GetFiles(dir)
        .Select(d =>
        {
          // Expects every file in the folder to follow BackupFileNameFormat; with
          // StringSplitOptions.None, "T#op#" still gives three parts, the last one empty.
          var parts = Path.GetFileNameWithoutExtension(d).Split(new[] { "#" }, StringSplitOptions.None);
          return new DatabaseBackup 
          {
            DateTime = DateTime.ParseExact(parts[0], "yyyy-MM-dd HH-mm-ss", null),
            Size = new FileInfo(d).Length,
            Operator = parts[1],
            Note = parts[2],
          };
        }));
      // A null view name renders the action's default view.
      return View(IsRequestPartial ? "List" : null, model);
    }

    public ActionResult RedirectToIndex()
    {
      return RedirectToAction("Index", GetCacheArgs(_preKey, _listKeys));
    }

    /// <summary>
    /// Placeholders in order: timestamp as "yyyy-MM-dd HH-mm-ss", operator user name, note.
    /// </summary>
    public const string BackupFileNameFormat = "{0}#{1}#{2}.bak";

    public ActionResult Backup()
    {
      var model = new DatabaseBackup();
      return View(model);
    }

    [HttpPost]
    public ActionResult Backup(DatabaseBackup model)
    {
      if (ModelState.IsValid)
      {
        try
        {
          // Hyphens stand in for colons in the time because colons are not allowed in Windows file
          // names; the timestamp has second resolution in local time.
          var fileName = string.Format(BackupFileNameFormat, DateTime.Now.ToString("yyyy-MM-dd HH-mm-ss"), CurrUser.UserName, model.Note);
          var path = Path.Combine(Server.MapPath(ConfigurationSectionBase<BelrivoConfig>.Current.DatabaseBackupDir), fileName);
          DB.Backup(path);
          // Partial requests get a JSON success reply, and a plain POST falls through to render
          // the form again.
          if (IsRequestPartial)
          {
            return Json(new JsonResponse { success = true });
          }
        }
        catch (Exception ex)
        {
          HandleError(ex);
        }
      }
      return View(model);
    }

    [HttpPost]
    public ActionResult Delete(string[] id)
    {
      var message = new JsonResponse();
      // Empty ids are dropped first, and a list with no ids left counts as nothing selected.
      if (id != null && (id = id.Where(d => !string.IsNullOrEmpty(d)).ToArray()).Count() > 0)
      {
        try
        {
          foreach (var n in id)
          {
            // The pattern "id#*#*.bak" matches the backup with that timestamp whatever its
            // operator and note.
            var files = Directory.GetFiles(Server.MapPath(ConfigurationSectionBase<BelrivoConfig>.Current.DatabaseBackupDir), string.Format(BackupFileNameFormat, n, "*", "*"));
            for (var i = 0; i < files.Length; i++)
            {
              FileHelper.DeleteFile(files[i]);
            }
          }
        }
        catch (Exception ex)
        {
          // An exception leaves the loop, so ids after the failing one are not deleted.
          HandleError(ex);
          message.AppendMessage(ex, "<br/>");
        }
      }
      else
      {
        message.AppendMessage(string.Format(OperatorRes.PleaseSelectObj, "backup", OperatorRes.Delete), "<br/>");
      }
      message.success = string.IsNullOrEmpty(message.message);
      return Json(message, JsonRequestBehavior.AllowGet);
    }

    [HttpPost]
    public ActionResult Restore(string id)
    {
      var result = new JsonResponse();
      // Only the first file that matches the timestamp is restored.
      var backupFile = Directory
        .GetFiles(Server.MapPath(ConfigurationSectionBase<BelrivoConfig>.Current.DatabaseBackupDir), string.Format(BackupFileNameFormat, id, "*", "*"))
        .FirstOrDefault();
      if (string.IsNullOrEmpty(backupFile))
      {
        result.AppendMessage("Not found backup file.", "<br/>");
      }
      else
      {
        try
        {
          DB.Restore(backupFile);
          result.success = true;
          result.AppendMessage("Database has Restored.", "<br/>");
        }
        catch (Exception ex)
        {
          HandleError(ex);
          result.success = false;
          result.AppendMessage(ex, "<br/>");
        }
      }
      return Json(result, JsonRequestBehavior.AllowGet);
    }
  }
}
