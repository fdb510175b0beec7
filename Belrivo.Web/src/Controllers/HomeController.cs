/*
 * Serves the signed-in home pages, a block renderer limited to the blocks folder, and a
 * text-to-speech endpoint that caches generated audio on disk. GetAudio maps each voice and text
 * pair to a hash-named file and downloads it from the speech service only when that file is
 * missing. Each file path gets its own lock, so concurrent requests for the same audio trigger one
 * download. Cached files are served with an ETag taken from the file's write time.
 */
using Belrivo.Web.Models;
using Obtanix;
using Obtanix.IO;
using Obtanix.Security;
using Obtanix.Web.Mvc;
using System;
using System.Collections.Generic;
using System.Data.Linq;
using System.IO;
using System.Linq;
using System.Net;
using System.Web;
using System.Web.Mvc;


namespace Belrivo.Web.Controllers
{
    [Authorize]
    public class HomeController : BelrivoControllerBase
    {

        public ActionResult Index()
        {
            return View();
        }

        public ActionResult Dashboard()
        {
            return View();
        }

        public ActionResult Search()
        {
            var model = new DataList();
            return View(model);
        }

       
        public ActionResult GetBlock(string path)
        {
            // Only paths starting with blocks/, in any letter case, are rendered; anything else
            // returns null, which MVC treats as an empty result.
            if (string.IsNullOrEmpty(path) || !path.ToLower().StartsWith("blocks/")) return null;
            return Content(this.PartialInternal(path));
        }

        /// <summary>
        /// Maps a target file path to the lock object that guards its download; the dictionary
        /// itself is guarded by locking on it.
        /// </summary>
        private static readonly IDictionary<string, object> _DownloadAudioFileSyncRoots = new Dictionary<string, object>();


        public ActionResult GetAudio(string voice, string text, bool clear = false)
        {
            if (string.IsNullOrEmpty(text)) return this.HttpNotFound();

            if (string.IsNullOrEmpty(voice))
            {
                voice = "chchinesefemale";
            }

            var urlPath = "~/Content/Audio/";
            var path = this.Server.MapPath(urlPath);
            if (clear)
            {
                // Setting clear removes every cached audio file before this request is served.
                FileHelper.DeleteDirectory(path, true);
            }

            var hash = Cryptography.MD5(voice + "/" + text);
            // The hash's first three 8-character pieces become nested folders and the remainder
            // becomes the file name, which spreads files over many directories.
            var filePath = Path.Combine(path, string.Join("\\", hash.Substring(0, 8), hash.Substring(8, 8), hash.Substring(16, 8), hash.Substring(24))+".wav");
            var fileInfo = new FileInfo(filePath);

            Directory.CreateDirectory(fileInfo.DirectoryName);
            if (!fileInfo.Exists)
            {
                object syncRoot;
                lock (_DownloadAudioFileSyncRoots)
                {
                    syncRoot = _DownloadAudioFileSyncRoots.ContainsKey(filePath) ? _DownloadAudioFileSyncRoots[filePath] : _DownloadAudioFileSyncRoots[filePath] = new object();
                }
                // Existence is checked again under the per-file lock because another request may
                // have finished the same download while this one was waiting.
                lock (syncRoot)
                {
                    fileInfo.Refresh();
                    if (!fileInfo.Exists)
                    {
                        try
                        {
                            using (var client = new WebClient())
                            {
                                // Downloading to a .part file and renaming it afterwards keeps a
                                // half-written file from appearing under the final name. The
                                // service address comes from the SpeechServiceUrl setting, with a
                                // built-in fallback.
                                client.DownloadFile((Obtanix.Configuration.ConfigHelper.GetAppSettingValue("SpeechServiceUrl") ?? "http://www.ispeech.org/") + "p/generic/getaudio?action=convert&speed=0&voice=" + this.Url.Encode(voice) + "&text=" + this.Url.Encode(text), filePath + ".part");
                            }
                            System.IO.File.Move(filePath + ".part", filePath);
                        }
                        finally
                        {
                            lock (_DownloadAudioFileSyncRoots)
                            {
                                // The entry is removed whether the download succeeded or threw, so
                                // a later request can retry a failed download.
                                _DownloadAudioFileSyncRoots.Remove(filePath);
                            }
                        }
                    }
                }
                // Refreshed so the write time used for the ETag reflects a newly created file.
                fileInfo.Refresh();
            }

            var eTag = fileInfo.LastWriteTimeUtc.Ticks.ToString();
            // A client that sends back the current ETag gets 304 with no body.
            if (this.Request.Headers["If-None-Match"] == eTag)
            {
                return new HttpStatusCodeResult(HttpStatusCode.NotModified);
            }
            else
            {
                this.Response.Buffer = false;
                this.Response.BufferOutput = false;
                this.Response.Cache.SetCacheability(HttpCacheability.Public);
                this.Response.Cache.SetETag(eTag);
                this.Response.Cache.SetLastModified(fileInfo.LastWriteTime);
                return this.File(filePath, "audio/mpeg");
            }
        }
    }
}
