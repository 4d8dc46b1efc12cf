/*
 * Searches an online music site for a song name and returns the lyric entries it lists. GetLyrics
 * sends the name as a GET query through HttpRequest, cuts the first <ul>…</ul> block out of the
 * returned HTML, parses it as XML and turns each li into a LyricContent with title, artists, album
 * and a lyric-file address. It returns an empty list when the page carries the site's no-result
 * notice or has no list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Xml;

namespace NoteBoardLibrary
{
    //歌词：http://music.taihe.com，搜索-》歌曲名，选择合适的结果
    public class LyricOnline
    {
        private const string LyricServiceUrl = "http://music.taihe.com/search/lrc";
        private const string LyricHost = "http://music.taihe.com";

        public static List<LyricContent> GetLyrics(string songName)
        {
            List<LyricContent> result = new List<LyricContent>();

            Dictionary<string, string> param = new Dictionary<string, string>
            {
                { "key",songName}
            };

            // The song name goes out as the single query parameter key.
            string res = HttpRequest(LyricServiceUrl, RequestMethod.GET, param);

            // The site's fixed no-result notice in the page means there is nothing to parse.
            if (res.Contains("抱歉，没有找到相关的音乐内容，我们正在努力地建设千千音乐的歌曲资源")) return result;

            //搞定getResult 中的内容
            int ulstart = res.IndexOf("<ul>");
            // The end tag is searched from the start tag onward; Math.Max keeps the start index at
            // 0 when no <ul> exists, and the next check then rejects that case.
            int ulend = res.IndexOf("</ul>", Math.Max(ulstart, 0));
            if (ulstart < 0 || ulend <= ulstart) return result;

            // Adding 5, the length of "</ul>", keeps the closing tag so the cut text is one
            // well-formed element.
            res = res.Substring(ulstart, ulend + 5 - ulstart);

            //去除特殊字符，防止xml解析出错
            // The five XML entities stay for the parser to read; any other '&' becomes a space.
            res = System.Text.RegularExpressions.Regex.Replace(res, "&(?!(gt|lt|quot|apos|amp);)", " ");

            XmlDocument xmlDoc = new XmlDocument();
            // With no resolver, the parser fetches no external DTDs or entities while loading the
            // page fragment.
            xmlDoc.XmlResolver = null;
            xmlDoc.LoadXml(res);
            
            // The cut fragment's root is the ul element itself, so this selects its direct li
            // children.
            XmlNodeList liNodes = xmlDoc.SelectNodes("ul/li");

            LyricContent item;
            foreach(XmlNode li in liNodes)
            {
                item = new LyricContent();
                // The title is taken from the anchor's second attribute by position, so it depends
                // on the attribute order in the page.
                item.songTitle = li.SelectSingleNode("./div[@class='song-content']/span[@class='song-title']/a").Attributes[1].Value;

                XmlNodeList aNodes = li.SelectNodes("./div[@class='song-content']/span[@class='artist-title']/span/a");

                foreach (XmlNode a in aNodes)
                    item.artists.Add(a.InnerText);

                item.album = li.SelectSingleNode("./div[@class='song-content']/span[@class='album-title']").ChildNodes[1].InnerText;

                item.url = li.SelectSingleNode("./div[@class='lrc-content']/span/a").Attributes[0].Value;
                //内容整理
                int urlstart = item.url.IndexOf("'href':'") + 8;
                int urlend = item.url.LastIndexOf(".lrc");
                if (urlstart > 8 && urlend > urlstart)
                    item.url = LyricHost + item.url.Substring(urlstart, urlend + 4 - urlstart);

                result.Add(item);

            }

            return result;
        }

        /// <summary>
        /// 发送HTTP请求
        /// </summary>
        /// <param name="url"></param>
        /// <param name="method"></param>
        /// <param name="param"></param>
        /// <returns></returns>
        static string HttpRequest(string url, RequestMethod method, Dictionary<string, string> param)
        {
            // Builds url?k1=v1&k2=v2& with keys and values percent-encoded, then drops the last
            // character, which is the trailing & or, with no parameters, the bare ?; for example
            // key "a b" gives ?key=a%20b.
            StringBuilder sb = new StringBuilder();
            sb.Append(url); sb.Append("?");
            if (param != null)
            {
                foreach (string key in param.Keys)
                {
                    sb.AppendFormat("{0}={1}", Uri.EscapeDataString(key), Uri.EscapeDataString(param[key]));
                    sb.Append("&");
                }
            }

            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(sb.ToString(0, sb.Length - 1));
            // The enum member's name is sent as the HTTP verb, so RequestMethod.GET sends GET.
            request.Method = method.ToString();

            //获取响应
            WebResponse response = request.GetResponse();
            string responseString = string.Empty;
            using (Stream stream = response.GetResponseStream()) //获取响应的字符串流
            {
                // The whole body is decoded as UTF-8 whatever charset the response declares.
                using (StreamReader reader = new StreamReader(stream, Encoding.UTF8))
                {
                    responseString = reader.ReadToEnd();

                }
            }
            return responseString;
        }
    }

    /// <summary>
    /// One search result; artists is created in the constructor so GetLyrics can add names without
    /// a null check.
    /// </summary>
    public class LyricContent
    {
        public string songTitle;
        public List<string> artists;
        public string album;
        public string url;

        public LyricContent()
        {
            artists = new List<string>();
        }
    }
}
