using System;
using System.Net;
using System.Net.Http;
using System.Text;
using Xunit;

namespace Belrivo.Tests.Web
{
    public class AudioTests
    {
        private readonly Site site = Site.SignedIn();

        /// <summary>
        /// Home/GetAudio for the text (with If-None-Match when eTag is given): the status, the ETag and the body.
        /// </summary>
        private HttpStatusCode GetAudio(string query, string eTag, out string answerETag, out byte[] body)
        {
            var request = new HttpRequestMessage(HttpMethod.Get, "Home/GetAudio?" + query);
            if (eTag != null)
                request.Headers.TryAddWithoutValidation("If-None-Match", eTag);
            site.Send(request);
            answerETag = site.LastETag;
            body = site.LastBytes;
            return site.LastStatus;
        }

        [Fact]
        public void GetAudioSpeaksTheTextOnceAnswers304AndClears()
        {
            var id = Guid.NewGuid().ToString("N").Substring(0, 6);
            var shortText = "text=" + Uri.EscapeDataString("Dock " + id);
            string eTag, again, other;
            byte[] wav, body, otherWav;

            Assert.Equal(HttpStatusCode.OK, GetAudio(shortText, null, out eTag, out wav));
            Assert.Equal("RIFF", Encoding.ASCII.GetString(wav, 0, 4));
            Assert.Equal("WAVE", Encoding.ASCII.GetString(wav, 8, 4));
            Assert.True(wav.Length > 4000);
            Assert.NotNull(eTag);

            // Kept: the browser's copy is still good, and the file is not fetched again.
            Assert.Equal(HttpStatusCode.NotModified, GetAudio(shortText, eTag, out again, out body));
            Assert.Empty(body);
            Assert.Equal(HttpStatusCode.OK, GetAudio(shortText, null, out again, out body));
            Assert.Equal(eTag, again);
            Assert.Equal(wav, body);

            // Another text is another, longer recording.
            Assert.Equal(HttpStatusCode.OK, GetAudio("voice=usenglishmale&text=" + Uri.EscapeDataString("Pallet " + id + " is ready for loading at dock three"), null, out other, out otherWav));
            Assert.NotEqual(eTag, other);
            Assert.True(otherWav.Length > wav.Length);

            Assert.Equal(HttpStatusCode.NotFound, GetAudio("text=", null, out again, out body));

            // clear=true drops the stored files: the first text is fetched anew.
            Assert.Equal(HttpStatusCode.OK, GetAudio("clear=true&text=" + Uri.EscapeDataString("Bay " + id), null, out again, out body));
            Assert.Equal(HttpStatusCode.OK, GetAudio(shortText, eTag, out again, out body));
            Assert.NotEqual(eTag, again);
        }
    }
}
