/*
 * Sends HTTP GET requests and downloads files. The static HttpRequest returns a response body as
 * text, including the body of an error status; the static HttpDownload saves a file on the calling
 * thread and returns whether it succeeded. Download instead runs on a new thread, reports bytes
 * written through HttpDownloadSizeChanged and the outcome through HttpDownloadFinished, and can be
 * cut short by StopDownload. The instance state shared between calls is IsDownloading, the byte
 * count, the current file path and terminateDownload, which is both the stop signal and the lock
 * that queues overlapping Download calls.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace NoteBoardLibrary
{
    public class MeltemexServiceHelper
    {

        /// <summary>
        /// 已下载文件大小
        /// </summary>
        public int AlreadyDownloadSize
        {
            get { return alreadyDownloadSize; }
            // The size event fires only when the total changes, carrying the new total and the
            // path of the file being written.
            private set
            {
                if (alreadyDownloadSize != value)
                {
                    alreadyDownloadSize = value;
                    OnHttpDownlaodSizeChanged(new HttpDownloadSizeChangedEventArgs(value, fileFullPath));
                }
            }
        }

        /// <summary>
        /// 文件是否正在下载
        /// </summary>
        public bool IsDownloading { get; private set; }

        /// <summary>
        /// A manual-reset event stays set after StopDownload until the next Download clears it.
        /// </summary>
        private ManualResetEvent terminateDownload;//终止文件下载    
        public event EventHandler<HttpDownloadSizeChangedEventArgs> HttpDownloadSizeChanged;
        /// <summary>
        /// Handlers run on the download thread, not on the caller's thread.
        /// </summary>
        protected void OnHttpDownlaodSizeChanged(HttpDownloadSizeChangedEventArgs e)
        {
            if (HttpDownloadSizeChanged != null)
            {
                HttpDownloadSizeChanged(this, e);
            }
        }

        public event EventHandler<HttpDownloadFinishedEventArgs> HttpDownloadFinished;
        protected void OnHttpDownloadFinished(HttpDownloadFinishedEventArgs e)
        {
            if (HttpDownloadFinished != null)
            {
                HttpDownloadFinished(this, e);
            }
        }

        #region construct function
        /// <summary>
        /// ServicePointManager settings are process-wide, so building an instance changes the TLS
        /// versions for every request in the process.
        /// </summary>
        public MeltemexServiceHelper()
        {
            //支持SSL多个版本，否则会有“请求被中止: 未能创建 SSL/TLS 安全通道”异常  
            System.Net.ServicePointManager.SecurityProtocol =
                System.Net.SecurityProtocolType.Tls |
                System.Net.SecurityProtocolType.Tls11 |
                System.Net.SecurityProtocolType.Tls12;

            IsDownloading = false;
            terminateDownload = new ManualResetEvent(false);
        }
        #endregion


        /// <summary>
        /// 终止文件下载
        /// </summary>
        public void StopDownload()
        {
            // A running download sees this before writing its next chunk; with none running, the
            // next Download clears the signal, so it does not cancel that later download.
            terminateDownload.Set();
        }


        /// <summary>
        /// 发送HSHP请求到http服务
        /// </summary>
        /// <param name="url"></param>
        /// <param name="method"></param>
        /// <param name="param"></param>
        /// <returns></returns>
        public static string HttpRequest(string url, RequestMethod method, Dictionary<string, string> param)
        {
            //支持SSL多个版本，否则会有“请求被中止: 未能创建 SSL/TLS 安全通道”异常  
            System.Net.ServicePointManager.SecurityProtocol =
                System.Net.SecurityProtocolType.Tls |
                System.Net.SecurityProtocolType.Tls11 |
                System.Net.SecurityProtocolType.Tls12;

            StringBuilder sb = new StringBuilder();
            sb.Append(url); sb.Append("?");
            if (param != null)
            {
                foreach (String key in param.Keys)
                {
                    sb.AppendFormat("{0}={1}", Uri.EscapeDataString(key), Uri.EscapeDataString(param[key]));
                    sb.Append("&");
                }
            }

            // Same query building as elsewhere: the trailing & or bare ? is removed by taking all
            // but the last character.
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(sb.ToString(0, sb.Length - 1));
            request.Method = method.ToString();
            request.UserAgent = "Mozilla/5.0 (Windows NT 6.1; WOW64) AppleWebKit/537.36 (KHTML, like Gecko) Chrome/63.0.3239.132 Safari/537.36";
            request.Referer = "o-referrer-when-downgrade";

            request.KeepAlive = true;

            try
            {
                Console.WriteLine("[debug] [0]");
                // On a WebException carrying a response, that response's body is returned instead;
                // with no response at all an empty string comes back, so callers cannot tell an
                // error body from a normal reply by the return value.
                WebResponse response = request.GetResponse();

                Console.WriteLine("[debug] [1] [response Is{0}]", response == null ? "null" : "not null");

                string responseString = string.Empty;
                using (Stream stream = response.GetResponseStream())
                {
                    Console.WriteLine("[debug] [2] [responseStream Is{0}]", stream == null ? "null" : "not null");
                    using (StreamReader reader = new StreamReader(stream, Encoding.UTF8))
                    {
                        responseString = reader.ReadToEnd();
                    }
                }
                Console.WriteLine("[debug] [3]");

                return responseString;
            }
            catch (System.Net.WebException e)
            {
                string result = string.Empty;

                if (e.Response == null)
                    return result;

                using (Stream stream = e.Response.GetResponseStream())
                {
                    using (StreamReader reader = new StreamReader(stream, Encoding.UTF8))
                    {
                        result = reader.ReadToEnd();
                    }
                }

                return result;
            }
        }

        /// <summary>
        /// 下载文件
        /// </summary>
        /// <param name="url"></param>
        /// <param name="fileFullPath"></param>
        /// <returns></returns>
        public static Boolean HttpDownload(String url, string fileFullPath)
        {
            // Streams the body in 1 KB chunks into a file; FileMode.Create replaces any existing
            // file. Any exception is logged to the error log and gives false.
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = "GET";
            request.UserAgent = "noteboardclient";

            Stream responseStream = null;
            FileStream stream = null;

            try
            {
                WebResponse response = request.GetResponse();

                responseStream = response.GetResponseStream();

                stream = new FileStream(fileFullPath, FileMode.Create);

                byte[] bArr = new byte[1024];
                int size = responseStream.Read(bArr, 0, bArr.Length);
                while (size > 0)
                {
                    stream.Write(bArr, 0, size);
                    size = responseStream.Read(bArr, 0, bArr.Length);
                }
                return true;
            }
            catch (Exception ex)
            {
                Logs.WriteLogWithTime("error", string.Format("下载文件出错.{0}.原因：{1}", fileFullPath, ex.Message));
                return false;
            }
            finally
            {
                if (stream != null) stream.Close();
                if (responseStream != null) responseStream.Close();
            }
        }

        /// <summary>
        /// Path of the download in progress, kept for the size-changed event.
        /// </summary>
        private string fileFullPath;
        private int alreadyDownloadSize;
        /// <summary>
        /// http文件下载, 异步下载文件
        /// </summary>
        /// <param name="url"></param>
        /// <param name="fileFullPath"></param>
        public void Download(String url, string fileFullPath)
        {
            // The request is built on the calling thread but sent from the background thread
            // started below.
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = "GET";
            request.UserAgent = "noteboardclient";

            Stream responseStream = null;
            FileStream stream = null;


            new Thread(() =>
            {
                // Waiting calls take turns, so one download runs at a time.
                Monitor.Enter(terminateDownload);
                //如果正在下载则等待
                if (IsDownloading)
                {
                    // Polls every 100 ms while still holding the lock, so only this caller waits
                    // for the running download and the others queue behind it.
                    while (IsDownloading)
                    {
                        Thread.Sleep(100);
                    }
                }
                //重置下载终止信号
                if (terminateDownload.WaitOne(0)) terminateDownload.Reset();

                // Writes the field, not the property, so resetting to zero raises no size event.
                alreadyDownloadSize = 0;
                IsDownloading = true;
                // Kept in a field for the size-changed event once this download runs.
                this.fileFullPath = fileFullPath;
                // Releases the lock only after IsDownloading is set, so the next queued call waits
                // in the loop above.
                Monitor.Exit(terminateDownload);
                HttpDownloadFinishedEventArgs finishArgs = null;

                try
                {
                    WebResponse response = request.GetResponse();

                    responseStream = response.GetResponseStream();

                    stream = new FileStream(fileFullPath, FileMode.Create);

                    byte[] bArr = new byte[1024];
                    int size = responseStream.Read(bArr, 0, bArr.Length);
                    while (size > 0)
                    {
                        //终止下载
                        if (terminateDownload.WaitOne(0))
                        {
                            finishArgs = new HttpDownloadFinishedEventArgs(false, "用户终止下载", fileFullPath);
                            return;
                        }

                        stream.Write(bArr, 0, size);
                        // Counts the chunk just written, so the total reaches the bytes received.
                        AlreadyDownloadSize += size;
                        size = responseStream.Read(bArr, 0, bArr.Length);
                    }


                    finishArgs = new HttpDownloadFinishedEventArgs(true, "成功", fileFullPath);

                }
                catch (Exception ex)
                {
                    finishArgs = new HttpDownloadFinishedEventArgs(false, ex.Message, fileFullPath);
                    Logs.WriteLogWithTime("error", string.Format("下载文件出错.{0}.原因：{1}", fileFullPath, ex.Message));
                }
                finally
                {
                    if (stream != null) stream.Close();
                    if (responseStream != null) responseStream.Close();

                    // Exactly one of the three outcomes (success, stop or error) has set
                    // finishArgs by now, so the finished event fires once per download.
                    if (finishArgs != null)
                    {
                        OnHttpDownloadFinished(finishArgs);
                    }

                    // Cleared only after the finished handlers return, so a Download queued behind
                    // this one keeps waiting until then.
                    IsDownloading = false;
                }
            }).Start();
        }
    }
}
