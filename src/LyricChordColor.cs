/*
 * Holds five text colours, for primary and secondary lyrics, primary and secondary chords, and
 * marks. Each setter raises ColorChanged with the new colour and a ColorChangeTypes value naming
 * the slot. The event fires on every assignment, even when the colour is unchanged, and handlers
 * run inside the setter before it returns. Until set, each getter returns default(Color), which is
 * Color.Empty.
 */
using System;
using System.Drawing;

namespace NoteBoardLibrary
{
    /// <summary>
    /// 歌词与和弦的颜色
    /// </summary>
    public class LyricChordColor
    {
        /// <summary>
        /// 字体色修改事件
        /// </summary>
        public event EventHandler<ColorChangedEventArgs> ColorChanged;

        /// <summary>
        /// 字体色修改事件
        /// </summary>
        /// <param name="e"></param>
        private void OnColorChanged(ColorChangedEventArgs e)
        {
            // With no subscribers, an assignment only stores the value.
            ColorChanged?.Invoke(this, e);
        }

        /// <summary>
        /// 主歌词色
        /// </summary>
        private Color primaryLyricsColor;

        /// <summary>
        /// 主歌词色
        /// </summary>
        public Color PrimaryLyricsColor
        {
            get
            {
                return primaryLyricsColor;
            }
            set
            {
                // The field is stored before the event is raised, so a handler reading
                // PrimaryLyricsColor already sees the new colour; the other setters keep the same
                // order.
                primaryLyricsColor = value;
                OnColorChanged(new ColorChangedEventArgs(value, ColorChangeTypes.PrimaryLyrics));
            }
        }

        /// <summary>
        /// 主和弦色
        /// </summary>
        private Color primaryChordColor;

        /// <summary>
        /// 主歌和弦
        /// </summary>
        public Color PrimaryChordColor
        {
            get
            {
                return primaryChordColor;
            }
            set
            {
                primaryChordColor = value;
                OnColorChanged(new ColorChangedEventArgs(value, ColorChangeTypes.PrimaryChord));
            }
        }

        /// <summary>
        /// 副歌词色
        /// </summary>
        private Color secondaryLyricsColor;

        /// <summary>
        /// 副歌词色
        /// </summary>
        public Color SecondaryLyricsColor
        {
            get
            {
                return secondaryLyricsColor;
            }
            set
            {
                secondaryLyricsColor = value;
                // Each setter differs only in its field and in the ColorChangeTypes value it
                // reports, which is how one handler can serve all five slots.
                OnColorChanged(new ColorChangedEventArgs(value, ColorChangeTypes.SecondaryLyric));
            }
        }

        /// <summary>
        /// 副和弦色
        /// </summary>
        private Color secondaryChordColor;

        /// <summary>
        /// 副和弦色
        /// </summary>
        public Color SecondaryChordColor
        {
            get
            {
                return secondaryChordColor;
            }
            set
            {
                secondaryChordColor = value;
                OnColorChanged(new ColorChangedEventArgs(value, ColorChangeTypes.SecondaryChord));
            }
        }

        /// <summary>
        /// 标识字体颜色
        /// </summary>
        private Color markColor;

        /// <summary>
        /// 标识色
        /// </summary>
        public Color MarkColor
        {
            get
            {
                return markColor;
            }
            set
            {
                markColor = value;
                OnColorChanged(new ColorChangedEventArgs(value, ColorChangeTypes.Mark));
            }
        }
    }

    /// <summary>
    /// 字体色修改事件参数
    /// </summary>
    public class ColorChangedEventArgs : EventArgs
    {
        /// <summary>
        /// 新颜色
        /// </summary>
        public Color NewColor { get; set; }

        /// <summary>
        /// 修改类型
        /// </summary>
        public ColorChangeTypes Type { get; set; }

        /// <summary>
        /// 初始化新的<see cref="ColorChangedEventArgs"/>实例
        /// </summary>
        public ColorChangedEventArgs()
        { }

        /// <summary>
        /// 初始化新的<see cref="ColorChangedEventArgs"/>实例
        /// </summary>
        /// <param name="newColor">新颜色</param>
        /// <param name="type">修改类型</param>
        public ColorChangedEventArgs(Color newColor, ColorChangeTypes type)
        {
            // Every setter in LyricChordColor uses this constructor, so both properties are filled
            // whenever that class raises the event; the parameterless form leaves NewColor as
            // Color.Empty.
            NewColor = newColor;
            Type = type;
        }
    }
}
