/*
 * Plain data holders with public fields: MeltemexInfo uses GitHub contents-API style fields (name,
 * size, download_url) plus extra descriptive fields, and VersionInfo pairs a version string with
 * lines of info.
 */
using System.Runtime.Serialization.Json;

namespace NoteBoardLibrary
{
    public class MeltemexInfo
    {
        public int version;
        public string name;
        public int size;
        public string download_url;
        /// <summary>
        /// 开发时的自定义属性
        /// </summary>
        public string message;

        //开发时的自定义属性
        public string artists;
        /// <summary>
        /// 开发时的自定义属性
        /// </summary>
        public string songName;
        /// <summary>
        /// 开发时的自定义属性
        /// </summary>
        public string type;


        /// <summary>
        /// 开发时的自定义属性
        /// </summary>
        public string fileFullPath;
    }

    public class VersionInfo
    {
        public string version;
        public string[] info;
    }
}
