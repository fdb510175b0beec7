using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using Xunit;

namespace Belrivo.Tests.Web
{
    /// <summary>
    /// A browser of the running site (BELRIVO_URL, started by scripts/test.sh): keeps its cookies
    /// and follows redirects.
    /// </summary>
    public class Site
    {
        public static readonly string Url = Environment.GetEnvironmentVariable("BELRIVO_URL") ?? "http://127.0.0.1:8080/";

        public static readonly string AdminPassword = Environment.GetEnvironmentVariable("BELRIVO_ADMIN_PASSWORD");

        private readonly HttpClient http;

        public Site()
        {
            http = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer() }) { BaseAddress = new Uri(Url), Timeout = TimeSpan.FromMinutes(3) };
        }

        /// <summary>
        /// The path and query of the page the last request ended on.
        /// </summary>
        public string Location { get; private set; }

        /// <summary>
        /// A name no other test uses.
        /// </summary>
        public static string Unique(string prefix)
        {
            return prefix + Guid.NewGuid().ToString("N").Substring(0, 8);
        }

        /// <summary>
        /// The first group of the pattern's match in the text; fails the test when none.
        /// </summary>
        public static string Match(string text, string pattern)
        {
            var match = Regex.Match(text, pattern);
            Assert.True(match.Success, pattern);
            return match.Groups[1].Value;
        }

        public static Site SignedIn(string userName = "admin", string password = null)
        {
            var site = new Site();
            site.Post("Account/Login", "UserName", userName, "Password", password ?? AdminPassword);
            return site;
        }

        public string Get(string path, bool ajax = false)
        {
            return Send(new HttpRequestMessage(HttpMethod.Get, path), ajax);
        }

        /// <summary>
        /// Posts the form fields given as name, value, name, value, ...
        /// </summary>
        public string Post(string path, params string[] fields)
        {
            return Post(path, false, fields);
        }

        public string Post(string path, bool ajax, params string[] fields)
        {
            var pairs = Enumerable.Range(0, fields.Length / 2).Select(i => new KeyValuePair<string, string>(fields[2 * i], fields[2 * i + 1]));
            return Send(new HttpRequestMessage(HttpMethod.Post, path) { Content = new FormUrlEncodedContent(pairs) }, ajax);
        }

        public string Send(HttpRequestMessage request, bool ajax = false)
        {
            if (ajax)
                request.Headers.Add("X-Requested-With", "XMLHttpRequest");
            var response = http.SendAsync(request).Result;
            Location = response.RequestMessage.RequestUri.PathAndQuery;
            LastStatus = response.StatusCode;
            LastContentType = response.Content.Headers.ContentType == null ? null : response.Content.Headers.ContentType.MediaType;
            IEnumerable<string> tags;
            LastETag = response.Headers.TryGetValues("ETag", out tags) ? tags.First() : null;
            LastBytes = response.Content.ReadAsByteArrayAsync().Result;
            return System.Text.Encoding.UTF8.GetString(LastBytes);
        }

        public HttpStatusCode LastStatus { get; private set; }

        public string LastContentType { get; private set; }

        public byte[] LastBytes { get; private set; }

        public string LastETag { get; private set; }
    }
}
