/*
 * Loads and saves display and behaviour settings in config.ini under the application's base
 * directory: colours, lyric font and style, auto-size, start window bounds and a search flag. The
 * constructor binds an IniFile to that path and calls ReadIniFile at once, and WriteIniFile pushes
 * property values back one key at a time or all together. Setting BackColor also derives two
 * shaded companion colours.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;

namespace NoteBoardLibrary
{
    public class NoteConfig
    {
        public const string ConfigFile = "config.ini";
        public const string ColorSection = "Colors";
        public const string FontSection = "Fonts";
        public const string StartWindowSection = "StartWindow";
        public const string SearchSection = "Search";

        public NoteConfig()
        {
            var path = AppDomain.CurrentDomain.BaseDirectory;
            // Appends a backslash only when the base path contains no backslash anywhere.
            if (!path.Contains("\\"))
                path = path + "\\";
            // The constructor swallows any read failure, so a missing or malformed file leaves the
            // properties at whatever ReadIniFile had assigned before it threw, and the fallback
            // lyric font when none was read.
            ini = new IniFile(Path.Combine(path, ConfigFile));
            try
            {
                ReadIniFile();
            }
            catch { LyricFont = LyricFont ?? new Font("微软雅黑", 20f); }
        }
        /// <summary>
        /// Every read and write goes through this one IniFile bound to config.ini.
        /// </summary>
        private IniFile ini;
        /// <summary>
        /// 背景色 BackColor
        /// </summary>
        public Color BackColor
        {
            get { return backColor; }
            // Each channel moves toward the middle: above 128 it drops, otherwise it rises, so
            // results stay within 0–255 and FromArgb cannot throw. Example: RGB(200,100,30) gives
            // BackColor2 (150,120,40) and BackColor3 (140,140,55).
            set
            {
                backColor = value;
                BackColor2 = Color.FromArgb(value.R > 128 ? value.R - 50 : value.R + 50, value.G > 128 ? value.G - 20 : value.G + 20, value.B > 128 ? value.B - 10 : value.B + 10);
                BackColor3 = Color.FromArgb(value.R > 128 ? value.R - 60 : value.R + 60, value.G > 128 ? value.G - 40 : value.G + 40, value.B > 128 ? value.B - 25 : value.B + 25);
            }
        }
        private Color backColor;
        /// <summary>
        /// 窗体渐变色 
        /// </summary>
        public Color BackColor2 { get; private set; }
        /// <summary>
        /// 窗体渐变色 
        /// </summary>
        public Color BackColor3 { get; private set; }
        /// <summary>
        /// 前景色 ForeColor
        /// </summary>
        public Color ForeColor { get; set; }
        /// <summary>
        /// 主要颜色 PrimaryColor
        /// </summary>
        public Color PrimaryColor { get; set; }
        /// <summary>
        /// 次要颜色 SecondaryColor
        /// </summary>
        public Color SecondaryColor { get; set; }
        /// <summary>
        /// 标记颜色 MarkColor
        /// </summary>
        public Color MarkColor { get; set; }
        /// <summary>
        /// 状态栏颜色 StatusColor
        /// </summary>
        public Color StatusColor { get; set; }

        /// <summary>
        /// 歌词字体 LyricFont
        /// </summary>
        public Font LyricFont { get; set; }
        /// <summary>
        /// 歌词字体样式 LyricFontStyle
        /// </summary>
        public string LyricFontStyle { get; private set; }
        /// <summary>
        /// 是否自动计算歌词 FontAutoSize
        /// </summary>
        public bool FontAutoSize { get; set; }
        /// <summary>
        /// 开始窗口
        /// </summary>
        public Rectangle StartWindow { get; set; }
        /// <summary>
        /// 只搜索词坞
        /// </summary>
        public bool MeltemexOnly { get; set; }

        public void WriteIniFile()
        {
            // Walks every WriteIniFileType value in declaration order and writes each one; values
            // the switch does not handle fall to its empty default case.
            Array a = Enum.GetValues(typeof(WriteIniFileType));
            foreach (WriteIniFileType item in a)
            {
                WriteIniFile(item);
            }
        }

        /// <summary>
        /// Writes one setting under its section; this switch has no StartWindow case, and
        /// LyricFontStyle is recalculated from LyricFont rather than written as stored.
        /// </summary>
        public void WriteIniFile(WriteIniFileType type)
        {
            switch (type)
            {
                case WriteIniFileType.BackColor:
                    ini.IniWriteValue(ColorSection, "BackColor", ColorTranslator.ToHtml(BackColor));
                    break;
                case WriteIniFileType.ForeColor:
                    ini.IniWriteValue(ColorSection, "ForeColor", ColorTranslator.ToHtml(ForeColor));
                    break;
                case WriteIniFileType.PrimaryColor:
                    ini.IniWriteValue(ColorSection, "PrimaryColor", ColorTranslator.ToHtml(PrimaryColor));
                    break;
                case WriteIniFileType.SecondaryColor:
                    ini.IniWriteValue(ColorSection, "SecondaryColor", ColorTranslator.ToHtml(SecondaryColor));
                    break;
                case WriteIniFileType.MarkColor:
                    ini.IniWriteValue(ColorSection, "MarkColor", ColorTranslator.ToHtml(MarkColor));
                    break;
                case WriteIniFileType.StatusColor:
                    ini.IniWriteValue(ColorSection, "StatusColor", ColorTranslator.ToHtml(StatusColor));
                    break;
                case WriteIniFileType.LyricFont:
                    // Stored as "family,size" with a '.' decimal point, which ReadIniFile splits on
                    // the comma. Throws if LyricFont is null.
                    ini.IniWriteValue(FontSection, "LyricFont", $"{LyricFont.FontFamily.Name},{LyricFont.Size.ToString(CultureInfo.InvariantCulture)}");
                    break;
                case WriteIniFileType.LyricFontStyle:
                    // Rebuilds the style string from the font's flags, skipping Regular (0), and
                    // updates LyricFontStyle before writing; for example Bold|Italic yields
                    // "Bold,Italic", a plain font yields an empty string, and a null LyricFont
                    // throws.
                    var list = new System.Collections.Generic.List<string>();
                    foreach (int item in Enum.GetValues(typeof(FontStyle)))
                    {
                        if (item == 0) { continue; }
                        if ((int)LyricFont.Style == item || ((int)LyricFont.Style & item) == item)
                            list.Add(Enum.GetName(typeof(FontStyle), item));
                    }
                    LyricFontStyle = string.Join(",", list.ToArray());
                    ini.IniWriteValue(FontSection, "LyricFontStyle", LyricFontStyle);
                    break;
                case WriteIniFileType.AutoSize:
                    ini.IniWriteValue(FontSection, "AutoSize", FontAutoSize ? "1" : "0");
                    break;
                case WriteIniFileType.MeltemexOnly:
                    ini.IniWriteValue(SearchSection, "MeltemexOnly", MeltemexOnly ? "1" : "0");
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Used as the Split separator for the comma-separated font and style values.
        /// </summary>
        public static readonly char[] trim = new char[] { ',' };

        public void ReadIniFile()
        {
            // Assigning BackColor here also recomputes BackColor2 and BackColor3; an unparsable
            // colour throws, and the constructor's catch then leaves every later key unread.
            BackColor = ColorTranslator.FromHtml(ini.IniReadValue(ColorSection, "BackColor"));
            ForeColor = ColorTranslator.FromHtml(ini.IniReadValue(ColorSection, "ForeColor"));
            PrimaryColor = ColorTranslator.FromHtml(ini.IniReadValue(ColorSection, "PrimaryColor"));
            SecondaryColor = ColorTranslator.FromHtml(ini.IniReadValue(ColorSection, "SecondaryColor"));
            MarkColor = ColorTranslator.FromHtml(ini.IniReadValue(ColorSection, "MarkColor"));
            StatusColor = ColorTranslator.FromHtml(ini.IniReadValue(ColorSection, "StatusColor"));

            // Example: "Arial,12.5" splits into two entries; a trailing or doubled comma adds no
            // empty entry.
            string[] value = ini.IniReadValue(FontSection, "LyricFont").Trim().Split(trim, StringSplitOptions.RemoveEmptyEntries);
            LyricFontStyle = ini.IniReadValue(FontSection, "LyricFontStyle").Trim();
            // Style names must match FontStyle member names exactly, case included;
            // "Bold,Underline" gives Bold|Underline and unknown names are ignored.
            var styles = LyricFontStyle.Split(trim, StringSplitOptions.RemoveEmptyEntries);
            FontStyle style = FontStyle.Regular;
            foreach (int item in Enum.GetValues(typeof(FontStyle)))
            {
                if (item == 0) { continue; }
                if (styles.Contains((Enum.GetName(typeof(FontStyle), item))))
                    style = style | (FontStyle)item;
            }

            // A family with no size uses 9pt with the read style; a valid invariant-culture size
            // such as "12.5" is used as given; anything else, including no entries or an
            // unparsable size, falls back to the 20pt default with Regular style.
            float size = 9f;
            if (value.Length == 1)
                LyricFont = new Font(value[0], size, style);
            else if (value.Length == 2 && float.TryParse(value[1], NumberStyles.Float, CultureInfo.InvariantCulture, out size))
                LyricFont = new Font(value[0], size, style);
            else
                LyricFont = new Font("微软雅黑", 20f);

            // Only the exact string "1" turns this on; missing or other values read as false.
            FontAutoSize = ini.IniReadValue(FontSection, "AutoSize") == "1";

            int left = -1, top = -1, width = 0, height = 0;
            // TryParse sets the out value to 0 on failure, so left and top are reset to -1 here;
            // with the section absent the result is Rectangle(-1, -1, 0, 0).
            if (!int.TryParse(ini.IniReadValue(StartWindowSection, "Left"), out left))
                left = -1;
            if (!int.TryParse(ini.IniReadValue(StartWindowSection, "Top"), out top))
                top = -1;
            if (!int.TryParse(ini.IniReadValue(StartWindowSection, "Width"), out width))
                width = 0;
            if (!int.TryParse(ini.IniReadValue(StartWindowSection, "Height"), out height))
                height = 0;
            StartWindow = new Rectangle(left, top, width, height);


            MeltemexOnly = ini.IniReadValue(SearchSection, "MeltemexOnly") == "1";
        }
    }
}
