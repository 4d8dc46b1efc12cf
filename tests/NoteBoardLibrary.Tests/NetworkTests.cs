using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;

namespace NoteBoardLibrary.Tests
{
    /// <summary>
    /// Starts the stand-in services on 127.0.0.1 over a folder of lyric files, and makes it the
    /// HTTP proxy, so no request leaves this machine.
    /// </summary>
    public class LyricServicesFixture : IDisposable
    {
        public readonly string Tag = Guid.NewGuid().ToString("N").Substring(0, 8);
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "lyrics-" + Guid.NewGuid().ToString("N"));
        public readonly int Port = FreePort();
        private readonly LyricServices.LyricServices services;

        public LyricServicesFixture()
        {
            Directory.CreateDirectory(Folder);
            File.WriteAllLines(Path.Combine(Folder, Tag + "-morning.lrc"), new[] { "[ti:Morning" + Tag + "]", "[ar:Alice]", "[al:First]" }
                .Concat(Enumerable.Range(0, 200).Select(i => string.Format("[00:{0:00}.00]morning line {0}", i % 60))));
            File.WriteAllLines(Path.Combine(Folder, Tag + "-evening.lrc"), new[] { "[ti:Evening" + Tag + "]", "[ar:Bob,Carol]", "[al:Second]", "[00:01.00]evening" });
            services = new LyricServices.LyricServices(Folder, "9.9.9.9");
            services.Start(Port);
            WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + Port);
            ConstDatas.MeltemexService = "http://127.0.0.1:" + Port + "/contents/";
        }

        public static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public void Dispose()
        {
            services.Stop();
            Directory.Delete(Folder, true);
        }
    }

    public class NetworkTests : IClassFixture<LyricServicesFixture>
    {
        private readonly LyricServicesFixture services;
        private readonly string morning;

        public NetworkTests(LyricServicesFixture services)
        {
            this.services = services;
            morning = services.Tag + "-morning.lrc";
        }

        [Fact]
        public void LyricLibraryAddsAndSearchesFiles()
        {
            var logic = new DataLogic();
            var updates = new List<MeltemexContentsUpdatedEventArgs>();
            logic.MeltemexContentsUpdated += (s, e) => updates.Add(e);
            string song = "Morning" + services.Tag;
            var served = new MeltemexInfo { name = morning, artists = "Alice", songName = song };
            var gone = new MeltemexInfo { name = services.Tag + "-gone.lrc", artists = "Alice", songName = song };

            Assert.True(logic.UpdateMeltemexContents(new[] { served, gone }).IsSuccess);
            logic.UpdateMeltemexContents(new[] { served });
            Assert.Equal(new[] { "成功", "成功", "已存在" }, updates.Select(e => e.Message));
            Assert.Same(gone, updates[1].Info);

            MeltemexInfoResult found = logic.SearchLcis(song + " Alice");
            Assert.True(found.IsSuccess, found.Message);
            MeltemexInfo entry = found.MeltemexInfos.Single();
            Assert.Equal(morning, entry.name);
            Assert.Equal(new FileInfo(Path.Combine(services.Folder, morning)).Length, entry.size);
            Assert.Equal("http://127.0.0.1:" + services.Port + "/files/" + morning, entry.download_url);
            Assert.Equal("Alice", entry.artists);
            Assert.Equal(song, entry.songName);

            Assert.Equal("未找到歌词", logic.SearchLcis(song + " Bob").Message);
            logic.Abort();
        }

        [Fact]
        public void DownloadsSaveFilesAndReportProgress()
        {
            string url = "http://127.0.0.1:" + services.Port + "/files/" + morning;
            byte[] expected = File.ReadAllBytes(Path.Combine(services.Folder, morning));
            string target = Path.GetTempFileName();

            Assert.True(MeltemexServiceHelper.HttpDownload(url, target));
            Assert.Equal(expected, File.ReadAllBytes(target));

            var sizes = new List<int>();
            HttpDownloadFinishedEventArgs finished = Download(url, target, helper => helper.HttpDownloadSizeChanged += (s, e) => sizes.Add(e.AlreadyDownloadSize));
            Assert.True(finished.IsSuccess, finished.Message);
            Assert.True(sizes.Count > 1);
            Assert.Equal(expected.Length, sizes.Last());
            Assert.Equal(expected, File.ReadAllBytes(target));

            finished = Download(url, target, helper => helper.HttpDownloadSizeChanged += (s, e) => helper.StopDownload());
            Assert.False(finished.IsSuccess);
            File.Delete(target);

            Assert.Contains("Not Found", MeltemexServiceHelper.HttpRequest(ConstDatas.MeltemexService + "missing.lrc", RequestMethod.GET, null));
            // The whole value is the key, "&" and all, so no song matches it.
            Assert.DoesNotContain("<ul>", MeltemexServiceHelper.HttpRequest("http://music.taihe.com/search/lrc", RequestMethod.GET,
                new Dictionary<string, string> { { "key", "Evening" + services.Tag + "&Day" } }));
        }

        [Fact]
        public void QueuedDownloadsRunOneAfterAnotherAfterAStop()
        {
            string url = "http://127.0.0.1:" + services.Port + "/files/" + morning;
            string[] targets = { Path.GetTempFileName(), Path.GetTempFileName(), Path.GetTempFileName() };
            var helper = new MeltemexServiceHelper();
            var events = new List<string>();
            var done = new CountdownEvent(3);
            helper.HttpDownloadFinished += (s, e) => { lock (events) events.Add("done " + e.FileFullPath + " " + e.IsSuccess); done.Signal(); };
            helper.HttpDownloadSizeChanged += (s, e) =>
            {
                lock (events) events.Add("size " + e.FileFullPath);
                if (events.Count == 1)
                {
                    // Two more wait behind the running one, which is then stopped.
                    helper.Download(url, targets[1]);
                    Thread.Sleep(150);
                    helper.Download(url, targets[2]);
                    Thread.Sleep(300);
                    helper.StopDownload();
                }
                else if (events.Count(x => x == "size " + targets[1]) == 1)
                    Thread.Sleep(300);
            };
            helper.Download(url, targets[0]);
            Assert.True(done.Wait(10000));

            var finished = events.Where(x => x.StartsWith("done")).ToList();
            Assert.Equal(new[] { "done " + targets[0] + " False", "done " + targets[1] + " True", "done " + targets[2] + " True" }, finished);
            // Each one reports its own file, and the last starts after the one before it ends.
            Assert.Equal(new[] { targets[0], targets[1], targets[2] }, events.Where(x => x.StartsWith("size ")).Select(x => x.Substring(5)).Distinct());
            Assert.True(events.IndexOf("size " + targets[2]) > events.IndexOf(finished[1]));
            foreach (string target in targets)
                File.Delete(target);
        }

        private static HttpDownloadFinishedEventArgs Download(string url, string target, Action<MeltemexServiceHelper> watch)
        {
            var helper = new MeltemexServiceHelper();
            var done = new ManualResetEvent(false);
            HttpDownloadFinishedEventArgs finished = null;
            helper.HttpDownloadFinished += (s, e) => { finished = e; done.Set(); };
            watch(helper);
            helper.Download(url, target);
            Assert.True(done.WaitOne(10000));
            return finished;
        }

        [Fact]
        public void LyricOnlineFindsLyricPages()
        {
            LyricContent hit = LyricOnline.GetLyrics("Evening" + services.Tag).Single();
            Assert.Equal("Evening" + services.Tag, hit.songTitle);
            Assert.Equal(new[] { "Bob", "Carol" }, hit.artists);
            Assert.Equal("Second", hit.album);
            Assert.Equal("http://music.taihe.com/files/" + services.Tag + "-evening.lrc", hit.url);

            Assert.Empty(LyricOnline.GetLyrics("Noon" + services.Tag));
            Assert.Empty(LyricOnline.GetLyrics("Evening" + services.Tag + "&Day"));
            // A page without results or the no-result text.
            Assert.Empty(LyricOnline.GetLyrics(""));
        }

        [Fact]
        public void LyricOnlineTTSearchesAndFetchesLyrics()
        {
            TTLyricResult result = LyricOnlineTT.GetLyrics("Morning" + services.Tag + " Alice");
            Assert.Equal("0", result.errcode);
            TTLyric hit = result.lrc.Single();
            Assert.Equal("Morning" + services.Tag, hit.title);
            Assert.Equal("Alice", hit.artist);
            Assert.Equal("First", hit.album);
            Assert.StartsWith("[ti:Morning" + services.Tag + "]", LyricOnlineTT.GetLyricContent(hit.id));

            Assert.Empty(LyricOnlineTT.GetLyrics("Morning" + services.Tag + " Bob").lrc ?? new TTLyric[0]);
            Assert.Equal("-99", LyricOnlineTT.GetLyrics("").errcode);
        }

        [Fact]
        public void HasNewVersionComparesTheServedVersion()
        {
            string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "NoteBoardForChordLyrics.exe");
            File.Copy(typeof(NoteResouce).Assembly.Location, exe, true);
            Assert.Equal("1.0.0.0", FileVersionInfo.GetVersionInfo(exe).FileVersion);
            IWebProxy proxy = WebRequest.DefaultWebProxy;
            try
            {
                Assert.True(HasNewVersion("1.0.0.1"));
                Assert.False(HasNewVersion("1.0.0.0"));

                int closed = LyricServicesFixture.FreePort();
                WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + closed);
                CheckProgrammVersion.VersionService = "http://127.0.0.1:" + closed + "/NoteBoard/master/ver.txt";
                Assert.False(CheckProgrammVersion.HasNewVersion());
            }
            finally
            {
                WebRequest.DefaultWebProxy = proxy;
                File.Delete(exe);
            }
        }

        private bool HasNewVersion(string served)
        {
            var versionService = new LyricServices.LyricServices(services.Folder, served);
            int port = LyricServicesFixture.FreePort();
            versionService.Start(port);
            try
            {
                CheckProgrammVersion.VersionService = "http://127.0.0.1:" + port + "/NoteBoard/master/ver.txt";
                return CheckProgrammVersion.HasNewVersion();
            }
            finally { versionService.Stop(); }
        }
    }
}
