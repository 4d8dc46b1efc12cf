/*
 * Queries an online lyric service over HTTP. GetLyrics sends a search and deserializes the XML
 * reply into a TTLyricResult, and GetLyricContent fetches the text of one result by its Id. Both
 * go through HttpRequest, which builds the query string and carries a session cookie between calls
 * in a single static field shared by every caller.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml.Serialization;

namespace NoteBoardLibrary
{
    /// <summary>
    /// 歌词搜索操作类
    /// </summary>
    public class LyricOnlineTT
    {
        #region 私有变量
        private const string LyricSearchService = "http://api.ttlyrics.com/v6/service?sh";
        private const string LyricGetService = "http://api.ttlyrics.com/v6/service?dl";
        /// <summary>
        /// Holds the connect.sid cookie from the last response that set one. GetLyrics clears it,
        /// and GetLyricContent sends whatever the last search stored, so a download depends on a
        /// search having run first.
        /// </summary>
        private static string ConnectSid;
        #endregion

        /// <summary>
        /// 搜索指定歌曲名的歌词
        /// </summary>
        public static TTLyricResult GetLyrics(string songName)
        {
            TTLyricResult result = new TTLyricResult();
            Dictionary<string, string> param = new Dictionary<string, string>();
            // 分解参数
            if (songName.Contains(" "))
            {
                // Only the first space splits the name: "Hello Some Artist" gives Title "Hello"
                // and Artist "Some Artist". A name without a space becomes the whole Title with an
                // empty Artist, and a null name throws here.
                param.Add("Artist", songName.Substring(songName.IndexOf(" ") + 1));
                param.Add("Title", songName.Substring(0, songName.IndexOf(" ")));
            }
            else
            {
                param.Add("Artist", "");
                param.Add("Title", songName);
            }
            param.Add("external", "true");
            // The search goes out with no cookie, and the cookie that its reply sets is the one
            // later downloads will send.
            ConnectSid = string.Empty;
            string requestStr = HttpRequest(LyricSearchService, RequestMethod.GET, param);
            using (StringReader stringReader = new StringReader(requestStr))
                try
                {
                    // 反序列化旧XML格式的字符串
                    XmlSerializer serializer = new XmlSerializer(typeof(TTLyricResult));
                    result = (TTLyricResult)serializer.Deserialize(stringReader);
                }
                catch (Exception)
                {
                    // Any reply that is not valid XML for TTLyricResult ends up here, including an
                    // HTTP error body or HttpRequest's fixed error text. The caller then sees an
                    // otherwise empty result with errcode -99.
                    result.errcode = "-99";
                }
            return result;
        }

        /// <summary>
        /// 获取歌词文本
        /// </summary>
        public static string GetLyricContent(string idOfSearchResult)
        {
            Dictionary<string, string> param = new Dictionary<string, string>();
            param.Add("Id", idOfSearchResult);
            // The body is returned as read and is not parsed. On failure it is the error body or
            // the fixed error text, so it is just a string like lyrics.
            return HttpRequest(LyricGetService, RequestMethod.GET, param);
        }

        #region 私有方法

        /// <summary>
        /// HTTP请求歌词搜索服务
        /// </summary>
        private static string HttpRequest(string url, RequestMethod method, Dictionary<string, string> param)
        {
            #region 拼接参数
            StringBuilder sb = new StringBuilder();
            sb.Append(url);
            sb.Append("?");
            if (param != null)
            {
                foreach (string key in param.Keys)
                {
                    sb.AppendFormat("{0}={1}", Uri.EscapeDataString(key), Uri.EscapeDataString(param[key]));
                    sb.Append("&");
                }
            }
            #endregion

            // Dropping the last character removes the trailing "&", or the bare "?" when there are
            // no parameters, so for Id=5 the address ends in "Id=5".
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(sb.ToString(0, sb.Length - 1));
            request.Method = method.ToString();
            if (!string.IsNullOrEmpty(ConnectSid))
                request.Headers.Add("Cookie", ConnectSid);
            string responseString;
            try
            {
                WebResponse response = request.GetResponse();
                // A reply without set-cookie, or without a connect.sid entry, keeps the cookie
                // already held.
                string cookieString = response.Headers.Get("set-cookie") ?? string.Empty;
                // Semicolons are removed and the header is cut at spaces. A token such as
                // "connect.sid=abc" is kept whole, name included, and is later sent as the Cookie
                // value.
                string[] cookies = cookieString.Replace(";", "").Split(new[] { " " }, StringSplitOptions.None);
                ConnectSid = cookies.Where(x => x.Contains("connect.sid=")).FirstOrDefault() ?? ConnectSid;
                responseString = string.Empty;
                using (Stream stream = response.GetResponseStream())
                using (StreamReader streamReader = new StreamReader(stream, Encoding.UTF8))
                    responseString = streamReader.ReadToEnd();
            }
            catch (WebException e)
            {
                // Only WebException is caught. A status error yields its response body, a failure
                // with no response yields fixed error text, and any other exception reaches the
                // caller.
                responseString = string.Empty;
                if (e.Response != null)
                    using (Stream stream = e.Response.GetResponseStream())
                    using (StreamReader streamReader = new StreamReader(stream, Encoding.UTF8))
                        responseString = streamReader.ReadToEnd();
                else
                    responseString = "http 错误";
            }
            return responseString;
        }
        #endregion
    }
}
