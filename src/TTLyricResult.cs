/*
 * XML-serializable shapes for a lyric search reply: a result root with errmsg and errcode
 * attributes and any number of lrc children, each carrying id, artist, title and similar
 * attributes with the lyric text as element content. MeltemexInfoResult carries a list of lyric
 * file entries.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace NoteBoardLibrary
{
    [Serializable]
    [XmlRoot("result")]
    public class TTLyricResult
    {
        /// <summary>
        /// Each lrc child of the root becomes one entry in this array.
        /// </summary>
        [XmlElement("lrc")]
        public TTLyric[] lrc;
        [XmlAttribute]
        public string errmsg;
        [XmlAttribute]
        public string errcode;
    }

    [XmlType("lrc")]
    public class TTLyric
    {
        [XmlAttribute]
        public string id;
        [XmlAttribute]
        public string sid;
        [XmlAttribute]
        public string artist;
        [XmlAttribute]
        public string title;
        [XmlAttribute]
        public string type;
        [XmlAttribute]
        public string album;
        /// <summary>
        /// The element's text, not an attribute, holds the lyric body.
        /// </summary>
        [XmlText]
        public string content;
    }

    /// <summary>
    /// Carries the list of lyric files; MeltemexInfos is null unless it is set explicitly.
    /// </summary>
    public class MeltemexInfoResult : DataExecuteResult
    {
        public List<MeltemexInfo> MeltemexInfos { get; set; }

        public MeltemexInfoResult() : base()
        {
        }

        public MeltemexInfoResult(bool isSuccess, string message, object obj) : base(isSuccess, message, obj)
        {
        }

        /// <summary>
        /// Stores the given list by reference.
        /// </summary>
        public MeltemexInfoResult(bool isSuccess, string message, object obj, List<MeltemexInfo> list) : base(isSuccess, message, obj)
        {
            MeltemexInfos = list;
        }
    }



}
