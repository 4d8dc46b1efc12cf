/*
 * Declares the library's shared value sets: HTTP verbs, note element kinds, database kinds, font
 * and color change targets, ini setting keys, pitch and key names, key signature kinds and NIBP
 * message kinds, plus a CAO pressure signal record. There is no behavior here, so the numbers
 * matter wherever values are cast through int or compared across enums.
 */
using System;

namespace NoteBoardLibrary
{
    #region 枚举

    /// <summary>
    /// HTTP连接请求方式
    /// </summary>
    public enum RequestMethod
    {
        /// <summary>
        /// 对应GET方式
        /// </summary>
        GET = 0,

        /// <summary>
        /// 对应POST方式
        /// </summary>
        POST = 1,

        /// <summary>
        /// 对应PUT方式
        /// </summary>
        PUT = 2,

        /// <summary>
        /// 对应DELETE方式
        /// </summary>
        DELETE = 3
    }
    /// <summary>
    /// Values run 0 to 5 in declaration order, so Lyrics is also the default value.
    /// </summary>
    public enum NoteTypes
    {
        Lyrics = 0,
        ChordLevel = Lyrics + 1,
        Chord = ChordLevel + 1,
        Other = Chord + 1,
        Mark = Other + 1,
        EndMark = Mark + 1
    }
    /// <summary>
    /// 对应数据库类型
    /// </summary>
    public enum DbType
    {
        SqlServer = 0,
        Mysql = SqlServer + 1,
        Excel = Mysql + 1,
        Sqlite = Excel + 1
    }

    /// <summary>
    /// Numbered 0 to 6. The first four names and values match ColorChangeTypes, but Mark is 6 here
    /// and 4 there, so casting Mark between the two by number does not keep the name.
    /// </summary>
    public enum FontChangeTypes
    {
        PrimaryLyrics = 0, PrimaryChord = PrimaryLyrics + 1, SecondaryLyric = PrimaryChord + 1, SecondaryChord = SecondaryLyric + 1,
        PrimaryMusic=SecondaryChord + 1,SecondaryMusic=PrimaryMusic+1,
        Mark=SecondaryMusic+1
    }
    public enum ColorChangeTypes
    {
        PrimaryLyrics = 0, PrimaryChord = PrimaryLyrics + 1, SecondaryLyric = PrimaryChord + 1, SecondaryChord = SecondaryLyric + 1,
        Mark=SecondaryChord+1
    }
    public enum WriteIniFileType
    {
        BackColor = 0,
        ForeColor = BackColor + 1,
        PrimaryColor = ForeColor + 1,
        SecondaryColor = PrimaryColor + 1,
        MarkColor=SecondaryColor+1,
        StatusColor=MarkColor+1,
        LyricFont=StatusColor+1,
        LyricFontStyle=LyricFont+1,
        AutoSize=LyricFontStyle+1,
        MeltemexOnly=AutoSize+1
    }

    /// <summary>
    /// Holds twelve semitone values, 0 to 11, with enharmonic spellings sharing a value. ESharp is
    /// FMarkDown + 1 = 4 + 1 = 5, the same as F, and CMarkDown is BMarkDown + 1 = 11, the same as
    /// B. Converting such a value back to text may give either spelling.
    /// </summary>
    public enum AllPitchNames
    {
        C = 0,
        BSharp = 0,
        CSharp = C + 1,
        DMarkDown = C + 1,
        D = CSharp + 1,
        DSharp = D + 1,
        EMarkDown = D + 1,
        E = DSharp + 1,
        FMarkDown = DSharp + 1,
        F = FMarkDown + 1,
        ESharp = FMarkDown + 1,
        FSharp = ESharp + 1,
        GMarkDown = ESharp + 1,
        G = GMarkDown + 1,
        GSharp = G + 1,
        AMarkDown = G + 1,
        A = AMarkDown + 1,
        ASharp = A + 1,
        BMarkDown = A + 1,
        B = BMarkDown + 1,
        CMarkDown = BMarkDown + 1
    }

    /// <summary>
    /// Uses the same numbers as AllPitchNames for the names both share, so a cast through int lands
    /// on the matching pitch name.
    /// </summary>
    public enum MusicKeys
    {
        C = 0,
        CSharp = 1,
        D = 2,
        EMarkDown=3,
        E = 4,
        F=5,
        FSharp=6,
        G = 7,
        AMarkDown=8,
        A = 9,
        BMarkDown=10,
        B=11
    }

    /// <summary>
    /// Starts at 1, so the default value 0 matches no named member.
    /// </summary>
    public enum MusicKeyType
    {
        Sharp=1,
        MarkDown=2,
        None=3
    }

    /// <summary>
    /// Numbered 1 to 7, so the default value 0 is not a named letter.
    /// </summary>
    public enum PitchNames
    {
        C = 1,
        D = C + 1,
        E = D + 1,
        F = E + 1,
        G = F + 1,
        A = G + 1,
        B = A + 1
    }

    /// <summary>
    /// 血压语言机Nibp模块通信类型(NIBP_MSG_TYPE)
    /// </summary>
    enum NibpType
    {
        TYPE_NONE = 0,
        TYPE_STATUS = TYPE_NONE + 1,
        TYPE_RESULT = TYPE_STATUS + 1,
        TYPE_ACK = TYPE_RESULT + 1,
        TYPE_VERSION = TYPE_ACK + 1,
        TYPE_DEBUG_STATUS = TYPE_VERSION + 1,
        TYPE_DEBUG_EVENT = TYPE_DEBUG_STATUS + 1,
        TYPE_DEBUG_MSG = TYPE_DEBUG_EVENT + 1,
        TYPE_DEBUG_EVENT16 = TYPE_DEBUG_MSG + 1
    }

    #endregion

    #region 结构体

    /// <summary>
    /// CAO压力信号结构体
    /// </summary>
    public struct CAOPressDataInfo
    {
        /// <summary>
        /// Every field is a UInt16, which limits each index and value to 0 through 65535.
        /// </summary>
        public UInt16 nStartIndex;/*起始点*/
        public UInt16 nEndIndex;/*终止点*/
        public UInt16 nPSPValue;/*峰收缩压*/
        public UInt16 nAEDPValue;/*心室舒张末压*/
        public UInt16 nCount;/*数量*/
        public UInt16 nMaxValueIndex;/*最大值*/
        public UInt16 nMinValueIndex;/*最小值*/
        public UInt16 nMEANValue;/*平均值*/
    } 

    #endregion
}
