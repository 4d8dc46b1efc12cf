/*
 * Loads a chord-and-lyric text file into a list of lines and lets a caller step forward and back
 * through it one display unit at a time. It also turns numbered chord degrees into chord names for
 * a key. Setting FileFullPath saves any pending key change for the old file, parses the new one
 * with GetNoteFromFile into lines plus key segments, resets the four cursors and raises
 * FileLoadFinished. Next() and Previous() move those cursors, build a NoteInfo from one or more
 * consecutive lines, and may set TempKeyOffset, which raises TempKeyOffsetChanged. KeyOffset
 * re-derives each segment's key and scale through DataLogic.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Text.RegularExpressions;

using System.IO;

namespace NoteBoardLibrary
{
    public class NoteResouce
    {
        /// <summary>
        /// 音符分隔符
        /// </summary>
        public static readonly char[] SpaceSplitChar = new char[] { ' ' };

        /// <summary>
        /// 节奏段分隔符
        /// </summary>
        public static readonly char[] SplitChar = new char[] { '|' };

        /// <summary>
        /// 音符符号分隔符
        /// </summary>
        public static readonly char[] TrimChar = new char[] { '(', ')', '{', '}' };

        /// <summary>
        /// 重叠歌词段落分隔符
        /// </summary>
        public static readonly char[] LyricStartChar = new char[] { '&' };

        /// <summary>
        /// 和弦程度分隔符
        /// </summary>
        public static readonly char[] ChordLevelSplit = new char[] { '/' };

        /// <summary>
        /// Holds one entry per non-empty line kept from the file. The cursors and the
        /// StartIndex/EndIndex of each segment index into it.
        /// </summary>
        private string[] notes;
        /// <summary>
        /// Each cursor holds the index of the last line of a unit, with -1 for none. After Next(),
        /// the unit it returned spans currentPos+1 through nextPos, and previousPos and beforePos
        /// trail by one and two more units.
        /// </summary>
        private int beforePos, previousPos, currentPos, nextPos;
        /// <summary>
        /// Holds the key from the file's [key:] tag. KeyOffset applies shifts through OffSet and
        /// does not assign this field.
        /// </summary>
        private MusicKeyInfo originalKeyInfo;
        /// <summary>
        /// Holds one segment per key section: the first comes from [key:] with offset 0, then one
        /// per [keyoffset:] line, each covering notes indexes StartIndex to EndIndex inclusive.
        /// </summary>
        private List<NoteFileAttribute> noteAttribute;
        /// <summary>
        /// The pattern is not anchored, so any token containing one digit 0-7, with an optional
        /// '#', ',' or 'b' before it, matches.
        /// </summary>
        private static Regex chordLevelReg = new Regex("[#,b]?[0-7]{1}");

        /// <summary>
        /// Matches a line that is only a timestamp tag such as "[01:23.45]"; GetNoteFromFile drops
        /// such lines.
        /// </summary>
        private Regex timeTagLineReg = new Regex(@"^\[[0-9][0-9]:[0-9][0-9].[0-9][0-9]\]$");
        private DataLogic database = new DataLogic();
        private string fileFullPath;
        public string FileFullPath
        {
            get { return fileFullPath; }
            set
            {
                // The pending shift is written while fileFullPath still names the previous file.
                if ((!string.IsNullOrEmpty(fileFullPath)) && CanChangeKey && KeyOffset != 0)
                {
                    WriteFileKey(fileFullPath, originalKeyInfo.OffSet(KeyOffset));
                }

                fileFullPath = value;

                // These are reset before parsing because GetNoteFromFile sets CanChangeKey back to
                // true only when the new file has a usable key tag.
                CanChangeKey = false;
                // The backing field is assigned directly so the KeyOffset setter does not
                // recompute keys for the old file's segments.
                keyOffset = 0;
                TempKeyOffset = 0;

                // The whole file is read here, and exceptions from opening or reading it reach the
                // caller.
                NoteAndKey noteKey = GetNoteFromFile(value);
                this.notes = noteKey.Notes.ToArray();
                noteAttribute = noteKey.Attribute;

                beforePos = -1;
                previousPos = -1;
                currentPos = -1;
                nextPos = -1;

                CurrentLcl = null;
                CurrentNI = null;

                OnFileLoadFinished();
            }
        }

        private int keyOffset;
        public MusicKeyInfo KeyInfo { get { return originalKeyInfo; } }
        /// <summary>
        /// The new value is written into the file's [key:] tag only by CloseFile or by loading
        /// another file, and only when CanChangeKey is true.
        /// </summary>
        public int KeyOffset
        {
            get { return keyOffset; }
            set
            {
                // Setting the current value again triggers no scale lookups and no messages.
                if (keyOffset != value)
                {
                    keyOffset = value;

                    foreach (NoteFileAttribute attr in noteAttribute)
                    {
                        // Every segment gets the base key moved by the global offset and then by
                        // its own offset. With both offsets 0 the file's own key object is reused.
                        attr.KeyInfo = (value != 0 ? originalKeyInfo.OffSet(value) : originalKeyInfo).OffSet(attr.OffSet);
                        // The scale is fetched for that key. On failure the old scale stays and
                        // the loop goes on.
                        NamesResult musicalScale = database.GetMusicalScale(attr.KeyInfo);
                        if (musicalScale.IsSuccess)
                        {
                            attr.MusicalScale = musicalScale.Names;
                        }
                        else
                            MessageBoxEx.Show("音阶获取失败." + musicalScale.Message);
                    }
                }
            }
        }

        private int tempKeyOffset;
        /// <summary>
        /// Next() and Previous() set this to the offset of the segment holding a degree-chord line.
        /// The event fires only when the value differs, and loading a file resets it to 0.
        /// </summary>
        public int TempKeyOffset
        {
            get { return tempKeyOffset; }
            set
            {
                if (tempKeyOffset != value)
                {
                    tempKeyOffset = value;
                    OnTempKeyOffsetChanged();
                }
            }
        }

        private bool canChangeKey;
        /// <summary>
        /// This is true only after the loaded file's [key:] tag matched a key and its scale was
        /// fetched, and it gates writing the key back.
        /// </summary>
        public bool CanChangeKey
        {
            get { return canChangeKey; }
            private set { canChangeKey = value; }
        }

        public bool NoteIsEnd
        {
            // With an empty notes array this is true at once, since -1 >= -1.
            get { return nextPos >= notes.Length - 1; }
        }

        public bool NoteIsBegin
        {
            // previousPos first becomes non-negative during the third Next() call, so this stays
            // true for the first two units.
            get { return previousPos < 0; }
        }

        private PASLyricChordLabels currentLcl;
        /// <summary>
        /// Holds the last result of Next(LyricChordFont), cleared when a file loads.
        /// </summary>
        public PASLyricChordLabels CurrentLcl
        {
            get { return currentLcl; }
            private set { currentLcl = value; }
        }

        private NoteInfo currentNI;
        /// <summary>
        /// Holds the last unit returned by Next() or Previous(), cleared when a file loads.
        /// </summary>
        public NoteInfo CurrentNI
        {
            get { return currentNI; }
            private set { currentNI = value; }
        }

        public event EventHandler FileLoadFinished;

        public event EventHandler TempKeyOffsetChanged;

        protected void OnFileLoadFinished()
        {
            if (FileLoadFinished != null)
                FileLoadFinished(this, EventArgs.Empty);
        }

        protected void OnTempKeyOffsetChanged()
        {
            if (TempKeyOffsetChanged != null)
                TempKeyOffsetChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// No file is loaded yet: notes is empty, so NoteIsEnd is true and Next() throws.
        /// </summary>
        public NoteResouce()
        {
            originalKeyInfo = new MusicKeyInfo();
            this.notes = new string[0];
            keyOffset = 0;
            fileFullPath = string.Empty;
            CanChangeKey = false;
            beforePos = -1;
            previousPos = -1;
            currentPos = -1;
            nextPos = -1;
        }

        /// <summary>
        /// Splits a lyric line on '|' into segments while keeping "||" as a literal '|'. The first
        /// character from '!' upward that is not '&amp;' and does not occur in the line stands in
        /// for "||" during the split. For example, "&amp;a||b|c" becomes "&amp;a!b|c", then "a!b|c"
        /// after the leading '&amp;' is trimmed, then ["a!b", "c"], and finally ["a|b", "c"]. Empty
        /// segments are kept.
        /// </summary>
        private string[] GetLyricArray(string lyricNote)
        {
            char replaceChar = '\0';

            if (lyricNote.Contains("||"))
            {
                for (char candidate = '!'; candidate < Char.MaxValue; candidate++)
                {
                    if (candidate == LyricStartChar[0])
                        continue;
                    if (!lyricNote.Contains(candidate))
                    {
                        lyricNote = lyricNote.Replace("||", candidate.ToString());
                        replaceChar = candidate;
                        break;
                    }
                }
            }

            string[] lyricArray = lyricNote.TrimStart(LyricStartChar)
                .Split(SplitChar, StringSplitOptions.None);
            if (replaceChar > '\0')
            {
                for (int i = 0; i < lyricArray.Length; i++)
                {
                    if (lyricArray[i].Contains(replaceChar))
                        lyricArray[i] = lyricArray[i].Replace(replaceChar, '|');
                }
            }

            return lyricArray;
        }

        public void CloseFile()
        {
            // The write happens only when a file is set, its key tag was read, and the offset is
            // non-zero. No state is cleared, so a later path change writes the same key again.
            if ((!string.IsNullOrEmpty(fileFullPath)) && CanChangeKey && KeyOffset != 0)
            {
                WriteFileKey(fileFullPath, originalKeyInfo.OffSet(KeyOffset));
            }
        }

        public void Abort()
        {
            // This forwards to the DataLogic instance that the key and scale lookups use.
            database.Abort();
        }

        /// <summary>
        /// Builds a label unit from the next lines but advances only nextPos, leaving the three
        /// trailing cursors as they are. Mark and EndMark lines are absorbed and the loop moves on;
        /// any other line type ends the unit. A Chord line followed by a Lyrics line takes both.
        /// </summary>
        public PASLyricChordLabels Next(LyricChordFont fonts)
        {
            if (nextPos < notes.Length - 1)
            {
                nextPos++;

                PASLyricChordLabels lcl = new PASLyricChordLabels();

                NoteTypes noteType;
                // If the file ends in mark lines, the loop runs off the end and nextPos becomes
                // notes.Length.
                for (; nextPos < notes.Length; nextPos++)
                {
                    noteType = NoteAnalysis.AnalysisNote(notes[nextPos]);
                    switch (noteType)
                    {
                        case NoteTypes.Chord:
                            lcl.PrimaryNoteLabels.AddChordLabels(notes[nextPos].Split(SpaceSplitChar, StringSplitOptions.RemoveEmptyEntries));
                            if (nextPos + 1 < notes.Length && NoteAnalysis.AnalysisNote(notes[nextPos + 1]) == NoteTypes.Lyrics)
                            {
                                nextPos++;
                                lcl.PrimaryNoteLabels.AddLyricLabels(GetLyricArray(notes[nextPos]));
                            }
                            break;
                        case NoteTypes.Lyrics:
                            lcl.PrimaryNoteLabels.AddLyricLabels(GetLyricArray(notes[nextPos]));
                            break;
                        case NoteTypes.Other:
                            lcl.PrimaryNoteLabels.AddLyricLabel(notes[nextPos].Trim(TrimChar));
                            break;
                        case NoteTypes.Mark:
                            lcl.ContainMark = true;
                            try
                            {
                                // The mark text is everything after the first space, so "A B C"
                                // gives "B C". With no space, IndexOf returns -1, Substring
                                // throws, and the mark becomes empty.
                                lcl.MarkString = notes[nextPos].Substring(notes[nextPos].IndexOf(' ')).Trim();
                            }
                            catch
                            {
                                lcl.MarkString = string.Empty;
                            }
                            break;
                        case NoteTypes.EndMark:
                            lcl.ContainMark = true;
                            lcl.MarkString = string.Empty;
                            break;
                    }
                    if (noteType != NoteTypes.Mark && noteType != NoteTypes.EndMark)
                    {
                        break;
                    }
                }
                // The secondary labels get the same content and differ only in the fonts set
                // below.
                lcl.PrimaryNoteLabels.LabelsCopyTo(lcl.SecondaryNoteLabels);

                lcl.PrimaryNoteLabels.LyricFont = fonts.PrimaryLyricsFont;
                lcl.PrimaryNoteLabels.ChordFont = fonts.PrimaryChordFont;
                lcl.SecondaryNoteLabels.LyricFont = fonts.SecondaryLyricsFont;
                lcl.SecondaryNoteLabels.ChordFont = fonts.SecondaryChordFont;

                CurrentLcl = lcl;

                return lcl;
            }
            throw new Exception("Note Is End");
        }

        public PASLyricChordLabels Previous(Font primaryFont, Font secondaryFont)
        {
            if (nextPos > 0)
            {
                nextPos--;
            }

            throw new Exception("Note Is Begin");
        }

        public NoteInfo Next()
        {
            if (nextPos < notes.Length - 1)
            {
                // Each cursor takes the next one's value only when that value is larger, so the
                // units shift back by one before nextPos moves on.
                if (beforePos < previousPos)
                    beforePos = previousPos;
                if (previousPos < currentPos)
                    previousPos = currentPos;
                if (currentPos < nextPos)
                    currentPos = nextPos;

                nextPos++;

                NoteInfo noteInfo = new NoteInfo();

                NoteTypes noteType;
                for (; nextPos < notes.Length; nextPos++)
                {
                    noteType = NoteAnalysis.AnalysisNote(notes[nextPos]);
                    switch (noteType)
                    {
                        case NoteTypes.Chord:
                            noteInfo.Chords.AddRange(notes[nextPos].Split(SpaceSplitChar, StringSplitOptions.RemoveEmptyEntries));
                            if (nextPos + 1 < notes.Length && NoteAnalysis.AnalysisNote(notes[nextPos + 1]) == NoteTypes.Lyrics)
                            {
                                nextPos++;
                                noteInfo.Lyrics.AddRange(GetLyricArray(notes[nextPos]));
                            }
                            break;
                        // A degree-chord line takes the key, offset and scale of the first segment
                        // in list order that covers the line, and updates TempKeyOffset. With no
                        // covering segment, those NoteInfo fields keep their defaults.
                        case NoteTypes.ChordLevel:
                            noteInfo.ChordIsLevel = true;
                            var attrs = noteAttribute.Where(x => x.StartIndex <= nextPos && nextPos <= x.EndIndex);
                            if (attrs.Count() > 0)
                            {
                                var attr = attrs.First();
                                noteInfo.KeyOffset = attr.OffSet;
                                noteInfo.KeyInfo = attr.KeyInfo;
                                noteInfo.MusicalScale = attr.MusicalScale;
                                TempKeyOffset = attr.OffSet;
                            }
                            // The brackets around a degree line are trimmed before splitting into
                            // chord tokens.
                            noteInfo.Chords.AddRange(notes[nextPos].Trim(TrimChar).Split(SpaceSplitChar, StringSplitOptions.RemoveEmptyEntries));
                            if (nextPos + 1 < notes.Length && NoteAnalysis.AnalysisNote(notes[nextPos + 1]) == NoteTypes.Lyrics)
                            {
                                nextPos++;
                                noteInfo.Lyrics.AddRange(GetLyricArray(notes[nextPos]));
                            }
                            break;
                        case NoteTypes.Lyrics:
                            noteInfo.Lyrics.AddRange(GetLyricArray(notes[nextPos]));
                            break;
                        case NoteTypes.Other:
                            noteInfo.Lyrics.Add(notes[nextPos].Trim(TrimChar));
                            break;
                        // A Mark line before the content marks the start of the next section.
                        // EndMark lines met here add nothing, and the loop moves on.
                        case NoteTypes.Mark:
                            noteInfo.ContainNextMark = true;
                            try
                            {
                                noteInfo.NextMarkString = notes[nextPos].Substring(notes[nextPos].IndexOf(' ')).Trim();
                            }
                            catch
                            {
                                noteInfo.NextMarkString = string.Empty;
                            }
                            break;
                    }
                    if (noteType != NoteTypes.Mark && noteType != NoteTypes.EndMark)
                    {
                        break;
                    }
                }
                // One EndMark line right after the unit joins it as PreviousMarkString, taken
                // after the last space, so "A B C" gives "C".
                if (nextPos + 1 < notes.Length && NoteAnalysis.AnalysisNote(notes[nextPos + 1]) == NoteTypes.EndMark)
                {
                    nextPos++;
                    noteInfo.ContainPreviousMark = true;
                    try
                    {
                        noteInfo.PreviousMarkString = notes[nextPos].Substring(notes[nextPos].LastIndexOf(' ')).Trim();
                    }
                    catch
                    {
                        noteInfo.PreviousMarkString = string.Empty;
                    }
                }

                CurrentNI = noteInfo;

                return noteInfo;
            }
            throw new Exception("Note Is End");
        }

        /// <summary>
        /// Moves each cursor back one unit, then rebuilds a unit by reading backward from
        /// beforePos. Going backward, a Lyrics line pulls in the Chord or degree-chord line
        /// directly above it, matching how Next() joins a chord line to the lyric line after it.
        /// </summary>
        public NoteInfo Previous()
        {
            if (previousPos >= 0)
            {
                NoteInfo noteInfo = new NoteInfo();

                nextPos = currentPos;
                currentPos = previousPos;
                previousPos = beforePos;

                // When there is no unit further back, an empty NoteInfo is returned and CurrentNI
                // keeps its value.
                if (beforePos < 0)
                    return new NoteInfo();

                NoteTypes noteType;
                // Reading upward, the EndMark line after a unit is met before its content and
                // recorded. Mark lines are passed over here and handled after the loop.
                for (; beforePos >= 0; beforePos--)
                {
                    noteType = NoteAnalysis.AnalysisNote(notes[beforePos]);
                    switch (noteType)
                    {
                        case NoteTypes.Chord:
                            noteInfo.Chords.AddRange(notes[beforePos].Split(SpaceSplitChar, StringSplitOptions.RemoveEmptyEntries));
                            break;
                        case NoteTypes.Lyrics:
                            noteInfo.Lyrics.AddRange(GetLyricArray(notes[beforePos]));
                            if (beforePos > 0)
                            {
                                var lineBeforeType = NoteAnalysis.AnalysisNote(notes[beforePos - 1]);
                                if (lineBeforeType == NoteTypes.Chord)
                                {
                                    beforePos--;
                                    noteInfo.Chords.AddRange(notes[beforePos].Split(SpaceSplitChar, StringSplitOptions.RemoveEmptyEntries));
                                }
                                else if (lineBeforeType == NoteTypes.ChordLevel)
                                {
                                    beforePos--;
                                    noteInfo.ChordIsLevel = true;
                                    var attrs = noteAttribute.Where(x => x.StartIndex <= beforePos && beforePos <= x.EndIndex);
                                    if (attrs.Count() > 0)
                                    {
                                        var attr = attrs.First();
                                        noteInfo.KeyInfo = attr.KeyInfo;
                                        noteInfo.KeyOffset = attr.OffSet;
                                        noteInfo.MusicalScale = attr.MusicalScale;
                                        TempKeyOffset = attr.OffSet;
                                    }
                                    noteInfo.Chords.AddRange(notes[beforePos].Trim(TrimChar).Split(SpaceSplitChar, StringSplitOptions.RemoveEmptyEntries));
                                }
                            }
                            break;
                        case NoteTypes.ChordLevel:
                            noteInfo.ChordIsLevel = true;
                            var attrs2 = noteAttribute.Where(x => x.StartIndex <= beforePos && beforePos <= x.EndIndex);
                            if (attrs2.Count() > 0)
                            {
                                var attr = attrs2.First();
                                noteInfo.KeyInfo = attr.KeyInfo;
                                noteInfo.KeyOffset = attr.OffSet;
                                noteInfo.MusicalScale = attr.MusicalScale;
                                TempKeyOffset = attr.OffSet;
                            }
                            noteInfo.Chords.AddRange(notes[beforePos].Trim(TrimChar).Split(SpaceSplitChar, StringSplitOptions.RemoveEmptyEntries));
                            break;
                        case NoteTypes.Other:
                            noteInfo.Lyrics.Add(notes[beforePos].Trim(TrimChar));
                            break;
                        case NoteTypes.EndMark:
                            noteInfo.ContainPreviousMark = true;
                            try
                            {
                                noteInfo.PreviousMarkString = notes[beforePos].Substring(notes[beforePos].LastIndexOf(' ')).Trim();
                            }
                            catch
                            {
                                noteInfo.PreviousMarkString = string.Empty;
                            }
                            break;
                    }
                    if (noteType != NoteTypes.Mark && noteType != NoteTypes.EndMark)
                    {
                        break;
                    }
                }
                // One Mark line directly above the unit becomes its NextMarkString, the same line
                // Next() would have read first.
                if (beforePos > 0 && NoteAnalysis.AnalysisNote(notes[beforePos - 1]) == NoteTypes.Mark)
                {
                    beforePos--;
                    noteInfo.ContainNextMark = true;
                    try
                    {
                        noteInfo.NextMarkString = notes[beforePos].Substring(notes[beforePos].IndexOf(' ')).Trim();
                    }
                    catch
                    {
                        noteInfo.NextMarkString = string.Empty;
                    }
                }

                // This leaves beforePos on the last line of the unit above, ready for the next
                // Previous().
                beforePos--;
                
                CurrentNI = noteInfo;

                return noteInfo;
            }
            throw new Exception("Note Is Begin");
        }

        /// <summary>
        /// Reads the file as UTF-8, one trimmed line at a time, and skips blank lines. Timestamp
        /// lines are dropped, and [key:] and [keyoffset:] lines become key segments instead of
        /// notes. Other bracketed tags are stripped. The line is appended to noteLine first, so the
        /// removals below use positions taken from text.
        /// </summary>
        private NoteAndKey GetNoteFromFile(string fileFullPath)
        {
            FileStream fs = null;
            StreamReader sr = null;
            NoteAndKey nk = new NoteAndKey();
            StringBuilder noteLine = new StringBuilder();

            try
            {
                fs = new FileStream(fileFullPath, FileMode.Open, FileAccess.Read);
                fs.Seek(0, SeekOrigin.Begin);
                sr = new StreamReader(fs, Encoding.UTF8);
                while (!sr.EndOfStream)
                {
                    var text = sr.ReadLine().Trim();
                    noteLine.Append(text);
                    if (text.Length > 0)
                    {
                        if (timeTagLineReg.IsMatch(text))
                        {
                            noteLine.Clear();
                        }
                        else
                        {
                            // A line ending in ']' loses that bracket. If it also starts with '[',
                            // the text after the first ':' is kept, or else the text after '['. So
                            // "[ar:Name]" gives "Name" and "[Chorus]" gives "Chorus".
                            if (text[text.Length - 1] == ']')
                            {
                                noteLine.Remove(text.Length - 1, 1);
                                if (text[0] == '[')
                                {
                                    if (text.ToLower().StartsWith("[key:"))
                                    {
                                        // "[key:C]" gives the name "C"; the 5 skips "[key:".
                                        string name = text.Substring(5, text.IndexOf("]") - 5);
                                        KeyResult keyResult = database.MatchKey(name);
                                        if (keyResult.IsSuccess)
                                        {
                                            originalKeyInfo = keyResult.KeyInfo;
                                            NamesResult namesResult = database.GetMusicalScale(keyResult.KeyInfo);
                                            if (namesResult.IsSuccess)
                                            {
                                                nk.Attribute.Add(new NoteFileAttribute(0, 0, 0, keyResult.KeyInfo, namesResult.Names));
                                                CanChangeKey = true;
                                            }
                                            else
                                                MessageBoxEx.Show("音阶获取失败." + namesResult.Message);
                                        }
                                        noteLine.Clear();
                                        continue;
                                    }
                                    else if (text.ToLower().StartsWith("[keyoffset:"))
                                    {
                                        // A [keyoffset:N] line is used only after a [key:] segment
                                        // exists. The new segment starts at the index the next
                                        // kept line will get. "[keyoffset:" is 11 characters, so
                                        // "[keyoffset:-2]" parses to -2, and a non-numeric value
                                        // throws out of the loader.
                                        var attrs = nk.Attribute.Where(x => x.OffSet == 0);
                                        if (attrs.Count() > 0)
                                        {
                                            var attr = attrs.First();
                                            NoteFileAttribute noteAttr = new NoteFileAttribute();
                                            noteAttr.StartIndex = nk.Notes.Count;
                                            noteAttr.EndIndex = 0;
                                            noteAttr.OffSet = int.Parse(text.Substring(11, text.IndexOf("]") - 11));
                                            // The shift is applied to the base key, not to the
                                            // previous offset segment, so every offset is relative
                                            // to the [key:] key.
                                            noteAttr.KeyInfo = attr.KeyInfo.OffSet(noteAttr.OffSet);

                                            NamesResult namesResult = database.GetMusicalScale(noteAttr.KeyInfo);
                                            if (namesResult.IsSuccess)
                                            {
                                                noteAttr.MusicalScale = namesResult.Names;
                                                nk.Attribute[nk.Attribute.Count - 1].EndIndex = nk.Notes.Count - 1;
                                                nk.Attribute.Add(noteAttr);
                                            }
                                            else
                                                MessageBoxEx.Show("音阶获取失败." + namesResult.Message);
                                            // The base segment's end is set once, to the line
                                            // before the first offset segment.
                                            if (attr.EndIndex == 0)
                                                attr.EndIndex = nk.Notes.Count - 1;
                                        }
                                        noteLine.Clear();
                                        continue;
                                    }

                                    if (text.Contains(":"))
                                        noteLine.Remove(0, text.IndexOf(":") + 1);
                                    else
                                        noteLine.Remove(0, 1);
                                }
                            }
                            else
                            {
                                // Only the first [...] inside the line is removed, so "ab[x]cd"
                                // gives "abcd".
                                var start = text.IndexOf('[');
                                var end = text.IndexOf(']');
                                if (start >= 0 && start < end)
                                    noteLine.Remove(start, end - start + 1);
                            }
                        }

                        // Spaces left beside a removed tag are trimmed too.
                        nk.Notes.Add(noteLine.ToString().Trim());
                        noteLine.Clear();
                    }
                }

                // The last segment runs to the final kept line.
                if (nk.Attribute.Count > 0)
                    nk.Attribute[nk.Attribute.Count - 1].EndIndex = nk.Notes.Count - 1;

                return nk;
            }
            finally
            {
                // The reader and stream are closed even when an exception leaves the method.
                if (sr != null)
                    sr.Close();
                if (fs != null)
                    fs.Close();
            }
        }

        /// <summary>
        /// Replaces the text between the first "[key:" (any case) and the next ']' with the key
        /// name, then rewrites the whole file. FileMode.Create truncates the file before the write.
        /// Errors are shown in a message box, not thrown. Callers reach this only when CanChangeKey
        /// is true, which requires that a [key:] tag was read.
        /// </summary>
        private void WriteFileKey(string fileFullPath, MusicKeyInfo keyInfo)
        {
            FileStream fs = null;
            StreamReader sr = null;
            StreamWriter sw = null;

            try
            {
                fs = new FileStream(fileFullPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                fs.Seek(0, SeekOrigin.Begin);
                sr = new StreamReader(fs, Encoding.UTF8);

                string text = sr.ReadToEnd();
                sr.Close();
                fs.Close();
                // sr is cleared so the finally block does not close it again, and fs is reopened
                // below for writing.
                sr = null;

                int keyPosStart = text.ToLower().IndexOf("[key:") + 5;
                int keyPosEnd = keyPosStart + text.Substring(keyPosStart).IndexOf("]");
                // For "[Key:C]\n..." with the key name "D", keyPosStart is 5 and keyPosEnd is 6,
                // giving "[Key:D]\n...".
                text = text.Substring(0, keyPosStart) + keyInfo.Name + text.Substring(keyPosEnd, text.Length - keyPosEnd);

                fs = new FileStream(fileFullPath, FileMode.Create, FileAccess.Write, FileShare.ReadWrite);
                sw = new StreamWriter(fs, Encoding.UTF8);

                sw.Write(text);
            }
            catch (Exception ex)
            {
                MessageBoxEx.Show("转调保存失败." + ex.Message);
            }
            finally
            {
                if (sr != null)
                    sr.Close();
                if (sw != null)
                    sw.Close();
                if (fs != null)
                    fs.Close();
            }
        }

        /// <summary>
        /// Turns '/'-separated degree tokens into chord names from musicalScale, where degree 1 is
        /// index 0. Tokens that are not degrees are dropped, except "|" and "-". For example, with
        /// musicalScale[0] = "C" and [3] = "F", "1/#4|" gives "C/#F|": in "#4|" the sign sets
        /// startPos to 1, the digit 4 is replaced by "F", and the '|' stays.
        /// </summary>
        public static string LevelToChord(string levelString, string[] musicalScale)
        {
            var numbers = levelString.Split(ChordLevelSplit, StringSplitOptions.RemoveEmptyEntries);

            for (int i = 0; i < numbers.Length; i++)
            {
                if (chordLevelReg.IsMatch(numbers[i]))
                {
                    // Degree 7 gets "dim", so with musicalScale[6] = "B", "7" gives "Bdim". "7M"
                    // drops the M and gives the plain scale name.
                    if (numbers[i] == "7")
                        numbers[i] += "dim";
                    else if (numbers[i] == "7|")
                        numbers[i] = "7dim|";
                    else if (numbers[i] == "7M")
                        numbers[i] = "7";
                    else if (numbers[i] == "7M|")
                        numbers[i] = "7|";
                    // A bar before a sign stays in front of the chord that the rest of the token
                    // gives.
                    if (numbers[i].StartsWith("|#") || numbers[i].StartsWith("|b"))
                    {
                        numbers[i] = "|" + LevelToChord(numbers[i].Substring(1), musicalScale);
                        continue;
                    }
                    int startPos;
                    string name;
                    // A leading sign or bar is kept in front of the name, so "|4" gives "|"
                    // followed by musicalScale[3].
                    if (numbers[i].StartsWith("#") || numbers[i].StartsWith("b") || numbers[i].StartsWith("|"))
                        startPos = 1;
                    else
                        startPos = 0;

                    if (numbers[i].Length - startPos < 1)
                    {
                        numbers[i] = string.Empty;
                        continue;
                    }
                    int position = int.Parse(numbers[i][startPos].ToString());
                    // Degree 0 stays as the literal "0".
                    if (position == 0)
                        numbers[i] = "0";
                    else
                    {
                        // A degree beyond the scale length, or a null scale, drops the token.
                        if (musicalScale != null && position - 1 < musicalScale.Length)
                            name = numbers[i].Remove(startPos, 1).Insert(startPos, musicalScale[position - 1]);
                        else
                        {
                            numbers[i] = string.Empty;
                            continue;
                        }
                        if (startPos == 1)
                        {
                            // A sign in front of a scale name with the opposite sign cancels it,
                            // so '#' before "bB" gives "B". Same-sign pairs go to DataLogic for
                            // conversion, and a failed conversion drops the token.
                            if (name.StartsWith("#b") || name.StartsWith("b#"))
                                name = name.Remove(0, 2);
                            else if (name.StartsWith("##") || name.StartsWith("bb"))
                            {

                                DataLogic dataLogic = new DataLogic();
                                var conv = dataLogic.GetDoubleMarkConvertName(name);
                                dataLogic.Abort();
                                if (conv.IsSuccess)
                                    name = conv.Name;
                                else
                                    name = string.Empty;
                            }
                        }
                        // "mM" is removed unless it is part of "mMaj", so "CmM7" gives "C7".
                        if (name.Contains("mM") && !name.Contains("mMaj"))
                            numbers[i] = name.Replace("mM", "");
                        else
                            numbers[i] = name;
                    }
                }
                else if (numbers[i].Trim() != "|" && numbers[i].Trim() != "-")
                    numbers[i] = string.Empty;
            }

            // Empty tokens are left out so dropped ones leave no extra '/'.
            return string.Join(ChordLevelSplit[0].ToString(), numbers.Where(x => !string.IsNullOrEmpty(x)));
        }
    }
}
