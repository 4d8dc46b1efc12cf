/*
 * Holds the settings for one span of a note file: start and end frame indices, an overall offset,
 * a key and a scale array.
 */
namespace NoteBoardLibrary
{
    /// <summary>
    /// Note文件中的属性
    /// </summary>
    public class NoteFileAttribute
    {
        /// <summary>
        /// //开始帧数
        /// </summary>
        public int StartIndex { get; set; }
        /// <summary>
        /// //结束帧数
        /// </summary>
        public int EndIndex { get; set; }
        /// <summary>
        /// 整体偏移量
        /// </summary>
        public int OffSet { get; set; }
        /// <summary>
        /// Note 信息
        /// </summary>
        public MusicKeyInfo KeyInfo { get; set; }
        /// <summary>
        /// 音阶 
        /// </summary>
        public string[] MusicalScale { get; set; }

        /// <summary>
        /// Starts with a C/Sharp default key and a seven-slot scale array whose entries are all
        /// null.
        /// </summary>
        public NoteFileAttribute()
        {
            StartIndex = 0;
            EndIndex = 0;
            OffSet = 0;
            KeyInfo = new MusicKeyInfo();
            MusicalScale = new string[7];
        }

        /// <summary>
        /// Stores keyInfo and musicalScale by reference; no range, order or length is checked.
        /// </summary>
        public NoteFileAttribute(int startIndex, int endIndex, int offSet, MusicKeyInfo keyInfo, string[] musicalScale)
        {
            StartIndex = startIndex;
            EndIndex = endIndex;
            OffSet = offSet;
            KeyInfo = keyInfo;
            MusicalScale = musicalScale;
        }
    }
}
