/*
 * Keeps seven Font slots for lyrics, chords, music notation and marks. Each setter raises
 * FontChanged with the replaced font, the stored font and a FontChangeTypes value for the slot.
 * When KeepFontSize is on and the slot already holds a font, a setter stores not the given Font
 * but a new one with its family, style, unit and character set and the old font's size.
 * ChangeFontSize is a separate static helper that copies a font at a rounded-up size.
 */
using System;
using System.Drawing;

namespace NoteBoardLibrary
{
    /// <summary>
    /// 歌词与与和弦的字体
    /// </summary>
    public class LyricChordFont
    {
        /// <summary>
        /// 字体修改事件
        /// </summary>
        public event EventHandler<FontChangedEventArgs> FontChanged;

        /// <summary>
        /// 字体修改事件
        /// </summary>
        /// <param name="e"></param>
        private void OnFontChanged(FontChangedEventArgs e)
        {
            // Handlers run before the setter returns, once per assignment, even if the same font
            // is assigned again.
            FontChanged?.Invoke(this, e);
        }

        /// <summary>
        /// 保持之前字体大小
        /// </summary>
        public bool KeepFontSize { get; set; }

        #region

        /// <summary>
        /// 主歌词字体
        /// </summary>
        private Font primaryLyricsFont;
        /// <summary>
        /// 主歌词字体
        /// </summary>
        public Font PrimaryLyricsFont
        {
            get
            {
                return primaryLyricsFont;
            }
            set
            {
                // The previous font is captured before the field changes, so it serves both as the
                // size source and as the event's OldFont.
                Font oldFont = primaryLyricsFont;
                // Keeping the size needs an earlier font, so the first assignment keeps its own.
                if (KeepFontSize && oldFont != null)
                    primaryLyricsFont = new Font(value.FontFamily, oldFont.Size, value.Style, value.Unit, value.GdiCharSet);
                else
                    primaryLyricsFont = value;

                // With KeepFontSize on, the stored font is a new object, not the value passed in.
                // A 20-point bold font set over a 12-point one is stored as a 12-point bold font
                // of the new family. The replaced font is not disposed here.
                OnFontChanged(new FontChangedEventArgs(oldFont, primaryLyricsFont, FontChangeTypes.PrimaryLyrics));
            }
        }

        /// <summary>
        /// 主和弦字体
        /// </summary>
        private Font primaryChordFont;

        /// <summary>
        /// 主和弦字体
        /// </summary>
        public Font PrimaryChordFont
        {
            get
            {
                return primaryChordFont;
            }
            set
            {
                Font oldFont = primaryChordFont;
                // With KeepFontSize on and a font already stored, a null value throws at
                // value.FontFamily; with it off, null is stored and passed on as NewFont.
                if (KeepFontSize && oldFont != null)
                    primaryChordFont = new Font(value.FontFamily, oldFont.Size, value.Style, value.Unit, value.GdiCharSet);
                else
                    primaryChordFont = value;

                // The kept size is paired with value.Unit, so when the old and new fonts use
                // different units the same number gives a different rendered size.
                OnFontChanged(new FontChangedEventArgs(oldFont, primaryChordFont, FontChangeTypes.PrimaryChord));
            }
        }

        /// <summary>
        /// 副歌词字体
        /// </summary>
        private Font secondaryLyricsFont;

        /// <summary>
        /// 副歌词字体
        /// </summary>
        public Font SecondaryLyricsFont
        {
            get
            {
                return secondaryLyricsFont;
            }
            set
            {
                Font oldFont = secondaryLyricsFont;
                if (KeepFontSize && oldFont != null)
                    secondaryLyricsFont = new Font(value.FontFamily, oldFont.Size, value.Style, value.Unit, value.GdiCharSet);
                else
                    secondaryLyricsFont = value;

                // This setter and the ones below follow the same pattern; only the field and the
                // FontChangeTypes value differ.
                OnFontChanged(new FontChangedEventArgs(oldFont, secondaryLyricsFont, FontChangeTypes.SecondaryLyric));
            }
        }

        /// <summary>
        /// 副和弦字体
        /// </summary>
        private Font secondaryChordFont;

        /// <summary>
        /// 副和弦字体
        /// </summary>
        public Font SecondaryChordFont
        {
            get
            {
                return secondaryChordFont;
            }
            set
            {
                Font oldFont = secondaryChordFont;
                if (KeepFontSize && oldFont != null)
                    secondaryChordFont = new Font(value.FontFamily, oldFont.Size, value.Style, value.Unit, value.GdiCharSet);
                else
                    secondaryChordFont = value;

                OnFontChanged(new FontChangedEventArgs(oldFont, secondaryChordFont, FontChangeTypes.SecondaryChord));
            }
        }

        /// <summary>
        /// 主曲谱字体
        /// </summary>
        private Font primaryMusicFont;

        /// <summary>
        /// 主曲谱字体
        /// </summary>
        public Font PrimaryMusicFont
        {
            get
            {
                return primaryMusicFont;
            }
            set
            {
                Font oldFont = primaryMusicFont;
                if (KeepFontSize && oldFont != null)
                    primaryMusicFont = new Font(value.FontFamily, oldFont.Size, value.Style, value.Unit, value.GdiCharSet);
                else
                    primaryMusicFont = value;

                OnFontChanged(new FontChangedEventArgs(oldFont, primaryMusicFont, FontChangeTypes.PrimaryMusic));
            }
        }

        /// <summary>
        /// 副曲谱字体
        /// </summary>
        private Font secondaryMusicFont;

        /// <summary>
        /// 副曲谱字体
        /// </summary>
        public Font SecondaryMusicFont
        {
            get
            {
                return secondaryMusicFont;
            }
            set
            {
                Font oldFont = secondaryMusicFont;
                if (KeepFontSize && oldFont != null)
                    secondaryMusicFont = new Font(value.FontFamily, oldFont.Size, value.Style, value.Unit, value.GdiCharSet);
                else
                    secondaryMusicFont = value;

                OnFontChanged(new FontChangedEventArgs(oldFont, secondaryMusicFont, FontChangeTypes.SecondaryMusic));
            }
        }

        /// <summary>
        /// 标识字体
        /// </summary>
        private Font markFont;
        /// <summary>
        /// 标识字体
        /// </summary>
        public Font MarkFont
        {
            get
            {
                return markFont;
            }
            set
            {
                Font oldFont = markFont;
                if (KeepFontSize && oldFont != null)
                    markFont = new Font(value.FontFamily, oldFont.Size, value.Style, value.Unit, value.GdiCharSet);
                else
                    markFont = value;

                OnFontChanged(new FontChangedEventArgs(oldFont, markFont, FontChangeTypes.Mark));
            }
        }

        /// <summary>
        /// 改变字体大小
        /// </summary>
        /// <param name="sourceFont">源字体</param>
        /// <param name="newSize">新大小</param>
        /// <returns></returns>
        public static Font ChangeFontSize(Font sourceFont, float newSize)
        {
            // Math.Ceiling followed by the int cast rounds any fraction up: 10.2 becomes 11 and
            // 10.0 stays 10. Family, style, unit and character set come from sourceFont, which is
            // left unchanged. A result of zero or less is rejected by the Font constructor with
            // ArgumentException.
            return new Font(sourceFont.FontFamily, (int)Math.Ceiling(newSize), sourceFont.Style, sourceFont.Unit, sourceFont.GdiCharSet);
        }

        #endregion
    }

    /// <summary>
    /// 字体的修改事件参数
    /// </summary>
    public class FontChangedEventArgs : EventArgs
    {
        /// <summary>
        /// 旧字体
        /// </summary>
        public Font OldFont { get; set; }

        /// <summary>
        /// 新字体
        /// </summary>
        public Font NewFont { get; set; }

        /// <summary>
        /// 修改类型
        /// </summary>
        public FontChangeTypes Type { get; set; }

        /// <summary>
        /// 初始化新的<see cref="FontChangedEventArgs"/>实例
        /// </summary>
        public FontChangedEventArgs()
        { }

        /// <summary>
        /// 初始化新的<see cref="FontChangedEventArgs"/>实例
        /// </summary>
        /// <param name="oldFont">旧字体</param>
        /// <param name="newFont">新字体</param>
        /// <param name="type">修改类型</param>
        public FontChangedEventArgs(Font oldFont, Font newFont, FontChangeTypes type)
        {
            // OldFont is null when a slot is assigned for the first time, or when it held null
            // before.
            OldFont = oldFont;
            NewFont = newFont;
            Type = type;
        }
    }
}
