/*
 * Classifies lines of a chord-sheet text and lays out one sheet row as WinForms labels.
 * AnalysisNote sorts a line into comment, mark, chord-degree, chord or lyric types by the
 * characters it holds. NoteLabels keeps label lists next to their stored text. Callers add labels,
 * set LyricCount, ChordCount and the fonts, then set Location or call SetLabels, which puts lyrics
 * on one line and chords one line above. The font setters record the size of a space, which the
 * layout uses as spacing, so fonts must be set before layout. The remaining classes only bundle
 * per-line data, or one or two NoteLabels with a mark flag.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace NoteBoardLibrary
{
    /// <summary>
    /// 谱面文件分析
    /// </summary>
    public class NoteAnalysis
    {
        /// <summary>
        /// Characters that a chord line may contain. Letters match case-sensitively, so "C" passes
        /// but "c" does not.
        /// </summary>
        public static readonly char[] ChordChars =
        new char[] { 'C', 'D', 'E', 'F', 'G', 'A', 'B', ' ', 'm', '#', 'b', '|', '-', '/', '7', '9', 'd', 'i', 'M', 'a', 'j', '(', ')',
        'a', 'u', 'g'};

        public static readonly char[] ChordLevelChars =
            new char[] { '1', '2', '3', '4', '5', '6', '7', '8', '9', '0' };

        public static NoteTypes AnalysisNote(string note)
        {
            // Checks run in order and the first match wins. Parentheses and braces are tested on
            // the trimmed line, but MARK and END MARK only match at the very start of the
            // untrimmed line.
            if (note.Trim().StartsWith("(") && note.Trim().EndsWith(")"))
                return NoteTypes.Other;

            else if (note.StartsWith("MARK"))
                return NoteTypes.Mark;

            else if (note.StartsWith("END MARK"))
                return NoteTypes.EndMark;

            else if (note.Trim().StartsWith("{") && note.Trim().EndsWith("}"))
            {
                // 若含有非和弦级数字符
                // The degree test reads the line in lower case; the chord test reads it as written.
                note = note.Trim().Trim(new[] { '{', '}' });
                // The chord test below uses the original case because ChordChars holds upper-case
                // note names. "{C G Am}" becomes "c g am", fails the degree test on its first
                // token and then passes as Chord.
                string lowerNote = note.ToLower();
                // Bare "|" and "-" tokens are dropped so that bar lines do not fail the degree
                // test. Each remaining token must start with a digit once any leading # or b is
                // removed: "#4" passes, "m7" fails.
                var charArray = lowerNote.Split(NoteResouce.SpaceSplitChar.Union(NoteResouce.SplitChar).ToArray(), StringSplitOptions.RemoveEmptyEntries).
                    Where(x => x != "|" && x != "-");
                // Except works on distinct characters, so Count() == 0 means no character falls
                // outside the allowed set. An empty or all-separator line passes All and counts as
                // ChordLevel. A token that is only "#" or "b" is empty after the trim and is no
                // degree.
                if (charArray.All(x => NoteAnalysis.ChordLevelChars.Contains(x.TrimStart('#', 'b').FirstOrDefault()))
                    && lowerNote.Except(NoteAnalysis.ChordLevelChars.Union(NoteAnalysis.ChordChars)).Count() == 0)
                    return NoteTypes.ChordLevel;
                else if (note.Except(NoteAnalysis.ChordChars).Count() == 0)
                    return NoteTypes.Chord;
                else
                    return NoteTypes.Lyrics;
            }
            else if (note.Except(NoteAnalysis.ChordChars).Count() == 0)
                return NoteTypes.Chord;
            else
                return NoteTypes.Lyrics;
        }
    }

    #region 私有类
    /// <summary>
    /// 一行谱面标签内容
    /// </summary>
    public class NoteInfo
    {
        /// <summary>
        /// 歌词
        /// </summary>
        public List<string> Lyrics { get; set; }

        /// <summary>
        /// 和弦
        /// </summary>
        public List<string> Chords { get; set; }

        /// <summary>
        /// 和弦是级数
        /// </summary>
        public bool ChordIsLevel { get; set; }

        /// <summary>
        /// 调号信息
        /// </summary>
        public MusicKeyInfo KeyInfo { get; set; }

        /// <summary>
        /// 改变调的弦标
        /// </summary>
        public bool IsKeyOffset
        {
            // Any non-zero KeyOffset counts as a key change, whether positive or negative.
            get { return KeyOffset != 0; }
        }

        /// <summary>
        /// 改变调
        /// </summary>
        public int KeyOffset { get; set; }

        /// <summary>
        /// 音符数组
        /// </summary>
        public string[] MusicalScale { get; set; }

        /// <summary>
        /// 接下去的字使用新等级
        /// </summary>
        public bool ContainNextMark { get; set; }

        /// <summary>
        /// 接下去的字使用新等级：标记字符串
        /// </summary>
        public string NextMarkString { get; set; }

        /// <summary>
        /// 退回上个等级使用
        /// </summary>
        public bool ContainPreviousMark { get; set; }

        /// <summary>
        /// 退回上个等级使用：标记字符串
        /// </summary>
        public string PreviousMarkString { get; set; }

        public NoteInfo() : base()
        {
            Lyrics = new List<string>();
            Chords = new List<string>();
            ChordIsLevel = false;
            // Seven slots that stay null until filled elsewhere. KeyInfo is left null.
            MusicalScale = new string[7];
            KeyOffset = 0;
            ContainNextMark = false;
            NextMarkString = string.Empty;
            ContainPreviousMark = false;
            PreviousMarkString = string.Empty;
        }
    }


    /// <summary>
    /// 谱面标签
    /// </summary>
    public class NoteLabels
    {
        #region 私有变量
        /// <summary>
        /// Holds the text for the label at the same index. Chord layout reads this list rather than
        /// the label, because it rewrites the label text when splitting off a leading # or b.
        /// </summary>
        private List<string> lyricText;
        private List<string> chordText;
        /// <summary>
        /// Size of one space in the lyric or chord font, zero until that font is set. The widths
        /// serve as spacing, and the chord height is the gap between the chord row and the lyric
        /// row.
        /// </summary>
        private SizeF lyricPadSize;
        private SizeF chordPadSize;
        private PointF location;
        #endregion

        /// <summary>
        /// 歌词标签
        /// </summary>
        public List<Label> LyricLabels { get; set; }

        /// <summary>
        /// 和弦标签
        /// </summary>
        public List<Label> ChordLabels { get; set; }

        /// <summary>
        /// #|b符号标签：当和弦标签数量小于歌词标签数量时，多余出来的部分采用备用的#/b标签
        /// </summary>
        public List<Label> SharpOrFlatLabels { get; set; }

        /// <summary>
        /// ▼切割点
        /// </summary>
        public int LyricCount { get; set; }

        /// <summary>
        /// ▼切割点
        /// </summary>
        public int ChordCount { get; set; }

        /// <summary>
        /// 歌词标签字体属性
        /// </summary>
        public Font LyricFont
        {
            // Reads the first label, so it throws while the list is empty. The other font and
            // colour getters work the same way.
            get { return LyricLabels[0].Font; }
            set
            {
                foreach (Label label in LyricLabels)
                    ChangeLabelFont(label, value);
                // Setting the font also records the space size that SetLabels uses. NoPadding
                // measures the glyph box alone.
                lyricPadSize = TextRenderer.MeasureText(" ", value, new Size(0, 0), TextFormatFlags.NoPadding);
            }
        }

        /// <summary>
        /// 和弦标签字体属性
        /// </summary>
        public Font ChordFont
        {
            get { return ChordLabels[0].Font; }
            set
            {
                foreach (Label label in ChordLabels)
                    ChangeLabelFont(label, value);
                chordPadSize = TextRenderer.MeasureText(" ", value, new Size(0, 0), TextFormatFlags.NoPadding);
            }
        }

        /// <summary>
        /// #|b符号标签字体属性
        /// </summary>
        public Font MusicFont
        {
            get { return SharpOrFlatLabels[0].Font; }
            set
            {
                foreach (Label label in SharpOrFlatLabels)
                    ChangeLabelFont(label, value);
            }
        }

        /// <summary>
        /// 标签背景色
        /// </summary>
        public Color BackColor
        {
            get { return LyricLabels[0].BackColor; }
            set
            {
                // Only the first lyric label is compared. If it already has this colour, no label
                // changes, even chord labels that have a different colour.
                if (LyricLabels[0].BackColor != value)
                {
                    foreach (Label label in LyricLabels)
                        label.BackColor = value;
                    foreach (Label label in ChordLabels)
                        label.BackColor = value;
                    foreach (Label label in SharpOrFlatLabels)
                        label.BackColor = value;
                }
            }
        }

        /// <summary>
        /// 歌词标签颜色属性
        /// </summary>
        public Color LyricColor
        {
            get { return LyricLabels[0].ForeColor; }
            set
            {
                foreach (Label label in LyricLabels)
                    ChangeLabelColor(label, value);
            }
        }

        /// <summary>
        /// 和弦与#|b符号的颜色属性
        /// </summary>
        public Color ChordColor
        {
            get { return ChordLabels[0].ForeColor; }
            set
            {
                foreach (Label label in ChordLabels)
                    ChangeLabelColor(label, value);
                foreach (Label label in SharpOrFlatLabels)
                    ChangeLabelColor(label, value);
            }
        }

        /// <summary>
        /// 标签位置
        /// </summary>
        public PointF Location
        {
            get { return location; }
            set
            {
                location = value;
                // Moving the row re-runs the whole layout at once.
                SetLabels();
            }
        }

        public NoteLabels()
        {
            LyricLabels = new List<Label>();
            ChordLabels = new List<Label>();
            lyricText = new List<string>();
            chordText = new List<string>();
            SharpOrFlatLabels = new List<Label>();
            LyricCount = 0;
            ChordCount = 0;
            location = PointF.Empty;
        }

        /// <summary>
        /// 设置标签
        /// </summary>
        public void SetLabels()
        {
            float lyricX = 0f;
            float preChordWidth = 0f;
            int i;

            // Labels past the in-use counts are emptied and hidden. Invoke blocks until the
            // delegate has run, so the captured loop variable still holds the right index.
            if (LyricCount < LyricLabels.Count)
                for (i = LyricCount; i < LyricLabels.Count; i++)
                    if (LyricLabels[i].InvokeRequired)
                        LyricLabels[i].Invoke(new MethodInvoker(() =>
                        {
                            LyricLabels[i].Text = string.Empty;
                            LyricLabels[i].Visible = false;
                        }));
                    else
                    {
                        // 无效项 - 重置标签
                        LyricLabels[i].Text = string.Empty;
                        LyricLabels[i].Visible = false;
                    }
            // Each chord label has a #/b partner at the same index, so hiding chord i hides its
            // partner as well.
            if (ChordCount < ChordLabels.Count)
                for (i = ChordCount; i < ChordLabels.Count; i++)
                    if (ChordLabels[i].InvokeRequired)
                        ChordLabels[i].Invoke(new MethodInvoker(() =>
                        {
                            ChordLabels[i].Text = string.Empty;
                            ChordLabels[i].Visible = false;
                            SharpOrFlatLabels[i].Visible = false;
                        }));
                    else
                    {
                        // 无效项 - 重置标签
                        ChordLabels[i].Text = string.Empty;
                        ChordLabels[i].Visible = false;
                        SharpOrFlatLabels[i].Visible = false;
                    }

            // 先从歌词标签开始
            for (i = 0; i < LyricCount; i++)
            {
                Label lyricLabel = LyricLabels[i];
                // 如果父类已经没有了则不设置此标签
                if (lyricLabel.Parent != null)
                {
                    // Each lyric moves the pen by its width minus 0.45 of a space, so neighbours
                    // overlap slightly. The row sits one chord-font line below Location. With a
                    // space width of 10 and lyric widths 40, 30 and 50, the lyrics start at 0,
                    // 35.5 and 61, and lyricX ends at 106.5. A lyric label without a parent does
                    // not move the pen and leaves preChordWidth unchanged.
                    preChordWidth = SetLyricLabel(lyricLabel, i, Location.X + lyricX, Location.Y + chordPadSize.Height) - lyricPadSize.Width * 0.45f;
                    lyricX += preChordWidth > 0 ? preChordWidth : 0;
                }

                // Chord i goes where lyric i ends, over the gap before lyric i+1; in the example,
                // chords 0 and 1 sit at 35.5 and 61. The last lyric gets no chord here, so that
                // chord and any later ones are chained by the final loop.
                if (i < LyricCount - 1 && i < ChordCount && ChordLabels[i].Parent != null)
                    SetChordLabel(ChordLabels[i], i, Location.X + lyricX, Location.Y);
            }

            // 从对齐的地方开始
            if (--i < 0) i = 0;
            else lyricX += lyricPadSize.Width * 0.45f;

            // After the decrement, i is the index of the last lyric, or 0 when there were none,
            // and the pen has its 0.45 space added back: 111 in the example. When chord i exists
            // and chord i-1 is wider than the last lyric's advance, the pen moves past the right
            // edge of chord i-1 so that chord i does not overlap it.
            if (i > 0 && i - 1 < ChordCount - 1)
            {
                // (末尾字符的宽度-末尾下一空位的宽度)，保证下面的循环正确
                if (ChordLabels[i - 1].Width > preChordWidth)
                    lyricX += ChordLabels[i - 1].Width - preChordWidth;
            }

            // The remaining chords are placed one after another, each moving the pen by its own
            // returned width. With a LyricCount of zero, every chord is chained from Location.X.
            for (; i < ChordCount; i++)
                if (ChordLabels[i].Parent != null)
                    lyricX += SetChordLabel(ChordLabels[i], i, location.X + lyricX, location.Y);
        }


        #region 添加或修改标签

        /// <summary>
        /// 添加多个歌词标签
        /// </summary>
        public void AddLyricLabels(string[] names)
        {
            foreach (string name in names)
                AddLyricLabel(name);
        }

        /// <summary>
        /// 添加一个歌词标签
        /// </summary>
        public void AddLyricLabel(string name)
        {
            // Not auto-sized, because SetLyricLabel sets the size to the measured text.
            Label label = new Label();
            label.AutoSize = false;
            // 此属性用于输出文本
            label.Name = label.Text = name;
            label.FlatStyle = FlatStyle.System;
            label.Margin = new Padding(0);
            label.Visible = false;
            LyricLabels.Add(label);
            lyricText.Add(name);
        }

        /// <summary>
        /// 添加多个和弦标签
        /// </summary>
        public void AddChordLabels(string[] names)
        {
            foreach (string name in names)
                AddChordLabel(name);
        }

        /// <summary>
        /// 添加一个和弦标签
        /// </summary>
        public void AddChordLabel(string name)
        {
            // 主和弦标签
            Label label = new Label();
            label.AutoSize = true;
            label.Name = label.Text = name;
            label.FlatStyle = FlatStyle.System;
            label.Margin = new Padding(0);
            label.Visible = false;
            ChordLabels.Add(label);

            // #|b符号标签
            Label sharpLabel = new Label();
            // Every chord gets a #/b label at the same index, which keeps the two lists the same
            // length as the layout expects.
            sharpLabel.AutoSize = true;
            sharpLabel.Name = label.Text = name;
            sharpLabel.FlatStyle = FlatStyle.System;
            sharpLabel.Margin = new Padding(0);
            sharpLabel.Visible = false;
            // 目前只有一个在#/b上使用了字体图标
            SharpOrFlatLabels.Add(sharpLabel);

            // 防止和弦超过歌词时，设置位置出错
            chordText.Add(name);
        }

        /// <summary>
        /// 设置指定行歌词标签的文本
        /// </summary>
        public void SetLyricLabelText(int index, string text)
        {
            // An index at or past the label count is ignored, and a negative one throws. The label
            // and its stored text are kept equal.
            if (index < LyricLabels.Count)
                lyricText[index] = LyricLabels[index].Text = text;
        }
        /// <summary>
        /// 设置多个歌词标签的文本
        /// </summary>
        public void SetLyricLabelText(int startIndex, string[] text)
        {
            // text[0] goes to startIndex, so with startIndex 2 and three strings, labels 2, 3 and
            // 4 change. Strings past the last label are dropped.
            for (int i = startIndex; i < LyricLabels.Count; i++)
                if (i - startIndex < text.Length)
                    SetLyricLabelText(i, text[i - startIndex]);
        }

        /// <summary>
        /// 设置指定行和弦标签的文本
        /// </summary>
        public void SetChordLabelText(int index, string text)
        {
            if (index < ChordLabels.Count)
                chordText[index] = ChordLabels[index].Text = text;
        }
        /// <summary>
        /// 设置多个和弦标签的文本
        /// </summary>
        public void SetChordLabelText(int startIndex, string[] text)
        {
            for (int i = startIndex; i < ChordLabels.Count; i++)
                if (i - startIndex < text.Length)
                    SetChordLabelText(i, text[i - startIndex]);
        }
        #endregion

        /// <summary>
        /// 用循环赋值标签
        /// </summary>
        public void LabelsCopyTo(NoteLabels destination)
        {
            // Lyric, chord and #/b labels are cloned with their stored text, so the destination
            // lays out like this one. Counts and fonts are not copied.
            Label[] tempLyricLabels = new Label[LyricLabels.Count];
            // The clones are added to the destination's lists, not swapped in, and they have no
            // parent. SetLabels skips labels without a parent, so the caller must add them to a
            // container before they show.
            for (int i = 0; i < tempLyricLabels.Length; i++)
            {
                tempLyricLabels[i] = new Label();
                tempLyricLabels[i].AutoSize = LyricLabels[i].AutoSize;
                tempLyricLabels[i].Name = tempLyricLabels[i].Text = LyricLabels[i].Text;
                tempLyricLabels[i].Dock = LyricLabels[i].Dock;
                tempLyricLabels[i].FlatStyle = LyricLabels[i].FlatStyle;
                tempLyricLabels[i].Margin = LyricLabels[i].Margin;
            }
            destination.LyricLabels.AddRange(tempLyricLabels);


            Label[] tempChordLabels = new Label[ChordLabels.Count];
            for (int i = 0; i < tempChordLabels.Length; i++)
            {
                tempChordLabels[i] = new Label();
                tempChordLabels[i].AutoSize = ChordLabels[i].AutoSize;
                tempChordLabels[i].Name = tempChordLabels[i].Text = ChordLabels[i].Text;
                tempChordLabels[i].Dock = ChordLabels[i].Dock;
                tempChordLabels[i].FlatStyle = ChordLabels[i].FlatStyle;
                tempChordLabels[i].Margin = ChordLabels[i].Margin;
            }
            destination.ChordLabels.AddRange(tempChordLabels);

            Label[] tempSharpLabels = new Label[SharpOrFlatLabels.Count];
            for (int i = 0; i < tempSharpLabels.Length; i++)
            {
                tempSharpLabels[i] = new Label();
                tempSharpLabels[i].AutoSize = SharpOrFlatLabels[i].AutoSize;
                // The #/b clones take only the name. Their text is set during chord layout.
                tempSharpLabels[i].Name = SharpOrFlatLabels[i].Name;
                tempSharpLabels[i].FlatStyle = SharpOrFlatLabels[i].FlatStyle;
                tempSharpLabels[i].Margin = SharpOrFlatLabels[i].Margin;
            }
            destination.SharpOrFlatLabels.AddRange(tempSharpLabels);

            destination.lyricText.AddRange(lyricText);
            destination.chordText.AddRange(chordText);
        }

        #region 私有方法
        /// <summary>
        /// 设置和弦标签
        /// </summary>
        /// <param name="label">和弦标签</param>
        /// <param name="index">标签索引</param>
        /// <param name="location">标签起始位置</param>
        /// <returns>标签宽度</returns>
        private float SetChordLabel(Label label, int index, PointF location)
        {
            return SetChordLabel(label, index, location.X, location.Y);
        }

        /// <summary>
        /// 设置歌词标签
        /// </summary>
        /// <param name="label">歌词标签</param>
        /// <param name="index">标签索引</param>
        /// <param name="location">标签起始位置</param>
        /// <returns>标签宽度</returns>
        private float SetLyricLabel(Label label, int index, PointF location)
        {
            return SetLyricLabel(label, index, location.X, location.Y);
        }

        /// <summary>
        /// 设置和弦标签
        /// </summary>
        /// <param name="label">和弦标签</param>
        /// <param name="index">标签索引</param>
        /// <param name="x">X坐标</param>
        /// <param name="y">Y坐标</param>
        /// <returns>标签宽度</returns>
        private float SetChordLabel(Label label, int index, float x, float y)
        {
            if (label.InvokeRequired)
            {
                // When called from another thread, the same method runs again on the label's UI
                // thread, and its boxed float result is unboxed.
                return (float)label.Invoke(new SetLabelHandler(SetChordLabel), label, index, x, y);
            }
            else
            {
                // An index outside ChordCount adds no width.
                if (index < 0 || index >= ChordCount)
                    return 0;

                float posX = x;
                Size proposedSize = new Size(0, 0);
                Size textSize = new Size(0, 0);

                label.Visible = true;
                // 备用标签，作用在类似C#m这样的标签中
                if (chordText[index].StartsWith("#") || chordText[index].StartsWith("b"))
                {
                    // A chord stored with a leading # or b, such as "#m", is split: the sign goes
                    // on its own label in MusicFont and "m" stays on the chord label. "Bb" starts
                    // with an upper-case B and is drawn whole.
                    SharpOrFlatLabels[index].Visible = true;
                    // (Auto-Size)
                    SharpOrFlatLabels[index].AutoSize = true;
                    SizeF padSize = TextRenderer.MeasureText(" ", MusicFont, proposedSize,
                                    TextFormatFlags.NoPadding);
                    SharpOrFlatLabels[index].Text = chordText[index].Substring(0, 1);
                    label.Text = chordText[index].Substring(1);

                    SharpOrFlatLabels[index].AutoSize = false;
                    // 主和弦字体的尺寸与其#及b符号用的字体的高度不一样
                    textSize = TextRenderer.MeasureText(SharpOrFlatLabels[index].Text, MusicFont, proposedSize,
                                                        TextFormatFlags.NoPadding);
                    // 防止不同字体的高度导致目标字体下沉
                    SharpOrFlatLabels[index].Location = new Point((int)x, (int)(y - padSize.Height));
                    // The sign label is raised by one MusicFont space height and made tall enough
                    // for both. The pen moves by the sign width minus 0.7 of a space. With a sign
                    // width of 12, a space width of 10 and a rest width of 20, the call returns 5
                    // + 20 = 25.
                    SharpOrFlatLabels[index].Width = textSize.Width / 2;
                    SharpOrFlatLabels[index].Height = (int)Math.Ceiling(padSize.Height + textSize.Height);
                    // 将其加到总宽度上去
                    x += textSize.Width - padSize.Width * 0.7f;

                    textSize = TextRenderer.MeasureText(label.Text, ChordFont, proposedSize,
                                                        TextFormatFlags.NoPadding);
                    label.Location = new Point((int)x, (int)y);
                    x += textSize.Width;
                }
                else
                {
                    // With no sign, the partner label is hidden and the whole stored text is
                    // measured and shown.
                    SharpOrFlatLabels[index].Visible = false;
                    label.Location = new Point((int)x, (int)y);
                    textSize = TextRenderer.MeasureText(chordText[index], ChordFont, proposedSize,
                                                        TextFormatFlags.NoPadding);
                    label.Text = chordText[index];
                    x += textSize.Width;
                }
                // 返回属性
                return x - posX;
            }
        }
        /// <summary>
        /// 设置歌词标签
        /// </summary>
        /// <param name="label">歌词标签</param>
        /// <param name="index">标签索引</param>
        /// <param name="x">X坐标</param>
        /// <param name="y">Y坐标</param>
        /// <returns>标签宽度</returns>
        private float SetLyricLabel(Label label, int index, float x, float y)
        {
            if (label.InvokeRequired)
            {
                return (float)label.Invoke(new SetLabelHandler(SetLyricLabel), label, index, x, y);
            }
            else
            {
                if (index < 0 || index >= LyricCount)
                    return 0;

                label.Visible = true;

                float posX = x;
                Size proposedSize = new Size(0, 0);
                // Measures the label's own text, not lyricText, and the label is then sized to it
                // exactly.
                Size textSize = TextRenderer.MeasureText(label.Text, LyricFont, proposedSize,
                                                     TextFormatFlags.NoPadding);
                label.Location = new Point((int)x, (int)y);
                // BringToFront keeps the lyric drawn above any chord label that overlaps it.
                label.Size = textSize;

                // 处在顶层
                label.BringToFront();
                x += textSize.Width;

                return x - posX;
            }
        }

        #endregion

        #region 委托
        /// <summary>
        /// Shared signature for routing the two placement methods through Invoke.
        /// </summary>
        delegate float SetLabelHandler(Label label, int index, float x, float y);

        delegate void ChangeLabelColorHandler(Label label, Color color);
        private void ChangeLabelColor(Label label, Color color)
        {
            if (label.InvokeRequired)
            {
                // Runs again on the UI thread when called from another thread, and ChangeLabelFont
                // below works the same way.
                label.Invoke(new ChangeLabelColorHandler(ChangeLabelColor), label, color);
            }
            else
            {
                label.ForeColor = color;
            }
        }

        delegate void ChangeLabelFontHandler(Label label, Font font);
        private void ChangeLabelFont(Label label, Font font)
        {
            if (label.InvokeRequired)
            {
                label.Invoke(new ChangeLabelFontHandler(ChangeLabelFont), label, font);
            }
            else
            {
                label.Font = font;
            }
        }
        #endregion
    }

    /// <summary>
    /// 一组完整歌词的和弦标签
    /// </summary>
    public class LyricChordLabels
    {
        /// <summary>
        /// 标签
        /// </summary>
        public NoteLabels NoteLabel { get; set; }

        /// <summary>
        /// 是否包含标记项
        /// </summary>
        public bool ContainMark { get; set; }

        /// <summary>
        /// 支持使用的标记字符串
        /// </summary>
        public string MarkString { get; set; }

        public LyricChordLabels() : base()
        {
            NoteLabel = new NoteLabels();
            ContainMark = false;
            MarkString = string.Empty;
        }
    }

    /// <summary>
    /// 用于存储分解为两句歌词的标签对象
    /// </summary>
    public class PASLyricChordLabels
    {
        /// <summary>
        /// 主要的谱面标签
        /// </summary>
        public NoteLabels PrimaryNoteLabels { get; set; }

        /// <summary>
        /// 副谱面标签
        /// </summary>
        public NoteLabels SecondaryNoteLabels { get; set; }

        /// <summary>
        /// 包含标记项
        /// </summary>
        public bool ContainMark { get; set; }

        /// <summary>
        /// 支持使用的标记字符串
        /// </summary>
        public string MarkString { get; set; }

        public PASLyricChordLabels() : base()
        {
            // Both rows start empty and separate, and nothing here links their counts.
            PrimaryNoteLabels = new NoteLabels();
            SecondaryNoteLabels = new NoteLabels();
            ContainMark = false;
            MarkString = string.Empty;
        }
    }
    #endregion
}
