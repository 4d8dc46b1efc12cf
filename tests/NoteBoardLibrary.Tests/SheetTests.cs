/*
 * Drives NoteResouce the way a host does. A test writes a sheet to a temporary file, and assigning
 * FileFullPath loads it. Next and Previous then step through blocks that pair a chord line with a
 * lyric line and carry key, scale and MARK information. The static helpers are checked on their
 * own: NoteResouce.LevelToChord turns scale degrees into chord names, and
 * NoteAnalysis.AnalysisNote classifies a single line. The last test places the label sets built by
 * Next(fonts) on a shown form and checks their text, fonts, colours and positions.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace NoteBoardLibrary.Tests
{
    /// <summary>
    /// Song sheets written by the tests and read through NoteResouce as a host does.
    /// </summary>
    public class SheetTests
    {
        /// <summary>
        /// Names of C major for degrees 1 to 7; the first chord block loaded in C must report
        /// exactly this scale.
        /// </summary>
        private static readonly string[] CScale = { "C", "Dm", "Em", "F", "G", "Am", "B" };

        /// <summary>
        /// Each argument becomes one line of a uniquely named temporary file.
        /// </summary>
        private static string WriteSheet(params string[] lines)
        {
            string path = Path.Combine(Path.GetTempPath(), "sheet-" + Guid.NewGuid().ToString("N") + ".txt");
            File.WriteAllLines(path, lines);
            return path;
        }

        /// <summary>
        /// Assigning FileFullPath is what loads the sheet; no separate open call follows.
        /// </summary>
        private static NoteResouce Load(string path)
        {
            var note = new NoteResouce();
            note.FileFullPath = path;
            return note;
        }

        [Fact]
        public void LoadingReadsTagsKeyAndKeyOffsetSegments()
        {
            // The tag lines [ti:] and [ar:] each come back as a block with a single lyric,
            // [mm:ss.xx] timestamps are stripped from the text, and a braced chord line pairs with
            // the lyric line after it.
            string path = WriteSheet("[ti:Morning]", "[ar:Someone]", "[key:C]",
                "[00:15.00]{1 5}", "[00:16.00]Hello|world", "[keyoffset:2]", "[00:20.00] {1 4}", "Sing|on");
            var note = new NoteResouce();
            int loaded = 0, tempChanged = 0;
            note.FileLoadFinished += (s, e) => loaded++;
            note.TempKeyOffsetChanged += (s, e) => tempChanged++;
            // Handlers are attached before the path is set, because right after assignment
            // FileLoadFinished must already have fired once, so loading completes inside the
            // setter.
            note.FileFullPath = path;

            Assert.Equal(1, loaded);
            Assert.True(note.CanChangeKey);
            Assert.Equal("C", note.KeyInfo.Name);
            Assert.Equal("Morning", note.Next().Lyrics.Single());
            Assert.Equal("Someone", note.Next().Lyrics.Single());

            NoteInfo first = note.Next();
            // Braced digits are scale degrees, so ChordIsLevel is set and Chords keeps "1" and "5"
            // rather than chord names.
            Assert.True(first.ChordIsLevel);
            Assert.Equal(new[] { "1", "5" }, first.Chords);
            Assert.Equal(new[] { "Hello", "world" }, first.Lyrics);
            Assert.Equal(CScale, first.MusicalScale);

            // [keyoffset:2] shifts the following block two semitones from C to D, so its scale
            // starts at D, and the offset is reported with a single change event.
            NoteInfo shifted = note.Next();
            Assert.True(shifted.IsKeyOffset);
            Assert.Equal(new[] { "1", "4" }, shifted.Chords);
            Assert.Equal("D", shifted.KeyInfo.Name);
            Assert.Equal("D", shifted.MusicalScale[0]);
            Assert.Equal(2, note.TempKeyOffset);
            Assert.Equal(1, tempChanged);
            // No block follows, so NoteIsEnd is already true after the last Next.
            Assert.True(note.NoteIsEnd);
            note.Abort();
        }

        [Fact]
        public void ReadOnlySheetLoads()
        {
            string path = WriteSheet("[key:G]", "G D", "la|la");
            // The file is made read-only and is held open with read sharing, so loading only
            // succeeds if the sheet is opened for reading alone and shares read access.
            File.SetAttributes(path, FileAttributes.ReadOnly);
            // Another reader that allows only reading, as for a user without write access.
            using (new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                var note = Load(path);
                Assert.Equal("G", note.KeyInfo.Name);
                Assert.Equal(new[] { "la", "la" }, note.Next().Lyrics);
                note.Abort();
            }
            // Clearing ReadOnly leaves the temporary file writable and removable afterwards.
            File.SetAttributes(path, FileAttributes.Normal);
        }

        [Fact]
        public void SteppingForwardReadsEveryLineAndBackAgain()
        {
            // Intro has no chord line, so it forms its own block. MARK Verse is attached to the
            // block after it as a next mark, and END MARK Verse to the block before it as a
            // previous mark.
            string path = WriteSheet("Intro", "MARK Verse", "C G", "one|two", "{1 5}", "three|four",
                "END MARK Verse", "[00:30.00] (solo)", "F C", "last|line");
            var note = Load(path);
            Assert.True(note.NoteIsBegin);

            Assert.Equal("Intro", note.Next().Lyrics.Single());
            NoteInfo verse = note.Next();
            Assert.True(verse.ContainNextMark);
            Assert.Equal("Verse", verse.NextMarkString);
            Assert.Equal(new[] { "C", "G" }, verse.Chords);
            Assert.Equal(new[] { "one", "two" }, verse.Lyrics);
            NoteInfo closing = note.Next();
            Assert.Equal(new[] { "three", "four" }, closing.Lyrics);
            Assert.True(closing.ContainPreviousMark);
            Assert.Equal("Verse", closing.PreviousMarkString);
            // The parentheses around (solo) are removed from the lyric text.
            Assert.Equal("solo", note.Next().Lyrics.Single());
            Assert.False(note.NoteIsEnd);
            NoteInfo last = note.Next();
            Assert.Equal(new[] { "F", "C" }, last.Chords);
            Assert.Equal(new[] { "last", "line" }, last.Lyrics);
            Assert.True(note.NoteIsEnd);
            // Stepping past the end throws a plain Exception rather than returning null.
            Assert.Throws<Exception>(() => note.Next());

            Assert.False(note.NoteIsBegin);
            NoteInfo back = note.Previous();
            Assert.Equal(new[] { "one", "two" }, back.Lyrics);
            Assert.Equal(new[] { "C", "G" }, back.Chords);
            Assert.True(back.ContainNextMark);
            Assert.Equal("Intro", note.Previous().Lyrics.Single());
            note.Previous();
            Assert.True(note.NoteIsBegin);
            note.Abort();
        }

        [Fact]
        public void SheetEndingWithEndMarkAttachesItToTheLastBlock()
        {
            // With END MARK as the last line there is no later block, so it is folded into the
            // final block and NoteIsEnd holds after a single Next.
            var note = Load(WriteSheet("MARK Chorus", "{1 4}", "end|now", "END MARK Chorus"));
            NoteInfo block = note.Next();
            Assert.Equal(new[] { "end", "now" }, block.Lyrics);
            Assert.True(block.ContainPreviousMark);
            Assert.True(note.NoteIsEnd);
            note.Abort();
        }

        [Fact]
        public void TransposingMovesScalesAndCloseFileWritesTheKey()
        {
            // KeyOffset 2 moves the base key from C to D. The sheet's [keyoffset:5] then adds five
            // semitones, giving G for the last block. In D, the degrees 1, 5, 6, 2M and |b7 map to
            // D, A, Bm, E (2M forces major) and |C, with the bar separator kept.
            string path = WriteSheet("[key:C]", "{1 5 6 2M |b7}", "la|la|la|la", "[keyoffset:5]", "{1}", "la");
            var note = Load(path);
            note.KeyOffset = 2;
            NoteInfo block = note.Next();
            Assert.Equal("D/A/Bm/E/|C", NoteResouce.LevelToChord(string.Join("/", block.Chords), block.MusicalScale));
            Assert.Equal("G", NoteResouce.LevelToChord(note.Next().Chords.Single(), note.CurrentNI.MusicalScale));
            Assert.Equal("G", note.CurrentNI.KeyInfo.Name);
            // CloseFile stores the transposed base key D as [key:D], not the G of the offset
            // segment, so a reload starts from D.
            note.CloseFile();
            note.Abort();
            Assert.Contains("[key:D]", File.ReadAllText(path));
            Assert.Equal("D", Load(path).KeyInfo.Name);
        }

        /// <summary>
        /// Worked cases: in C, 7 → Bdim, 7M → B, 2M → D, 2Maj7 → DmMaj7, and 0 passes through
        /// unchanged. In F, #4 raises Bb to B and b4 lowers it to A. In D, #3 and b3 move F#m to Gm
        /// and Fm. In C, "x" is dropped and "-" is kept.
        /// </summary>
        [Theory]
        [InlineData("7|7M|2M|2Maj7|0", "C", "Bdim|B|D|DmMaj7|0")]
        [InlineData("#4|b4", "F", "B|A")]
        [InlineData("#3|b3", "D", "Gm|Fm")]
        [InlineData("1|x|-", "C", "C|-")]
        public void LevelToChordRules(string levels, string key, string expected)
        {
            var logic = new DataLogic();
            // The scale comes from matching the key name; DataLogic is aborted before
            // LevelToChord, which is static and needs only the names array.
            string[] scale = logic.GetMusicalScale(logic.MatchKey(key).KeyInfo).Names;
            logic.Abort();
            string chords = NoteResouce.LevelToChord(levels.Replace('|', '/'), scale);
            Assert.Equal(expected, chords.Replace('/', '|'));
        }

        [Fact]
        public void LevelToChordWithoutScaleDropsDegrees()
        {
            // With a null scale, degrees 1 and 5 are dropped along with their separators, leaving
            // only "0".
            Assert.Equal("0", NoteResouce.LevelToChord("1/0/5", null));
        }

        /// <summary>
        /// Braces holding digits are ChordLevel, even with #/b prefixes, a | separator or
        /// surrounding spaces. Braces holding letters are Chord, and so is a bare line of chord
        /// names. A |-separated line without braces is Lyrics, parentheses give Other, and the MARK
        /// and END MARK lines give Mark and EndMark.
        /// </summary>
        [Theory]
        [InlineData("Hello|world", NoteTypes.Lyrics)]
        [InlineData("{1 #4 b7 | 5}", NoteTypes.ChordLevel)]
        [InlineData(" {1 5} ", NoteTypes.ChordLevel)]
        [InlineData("{C E F}", NoteTypes.Chord)]
        [InlineData("{B}", NoteTypes.Chord)]
        [InlineData("#Cm7  bB/D  Gaug", NoteTypes.Chord)]
        [InlineData("(Interlude)", NoteTypes.Other)]
        [InlineData("MARK Chorus", NoteTypes.Mark)]
        [InlineData("END MARK Chorus", NoteTypes.EndMark)]
        public void AnalysisNoteClassifiesLines(string line, NoteTypes expected)
        {
            Assert.Equal(expected, NoteAnalysis.AnalysisNote(line));
        }

        [Fact]
        public void NextWithFontsLaysOutPrimaryAndSecondaryLabels()
        {
            var fonts = new LyricChordFont
            {
                PrimaryLyricsFont = new Font(FontFamily.GenericSansSerif, 20f),
                PrimaryChordFont = new Font(FontFamily.GenericSansSerif, 16f),
                SecondaryLyricsFont = new Font(FontFamily.GenericSerif, 12f),
                SecondaryChordFont = new Font(FontFamily.GenericSerif, 10f),
            };
            // The leading # of Cm gets its own sharp-or-flat label in front of the chord, while F
            // gets an invisible placeholder in that slot.
            var note = Load(WriteSheet("#Cm  F", "Hello|world|again", "END MARK"));
            PASLyricChordLabels lcl = note.Next(fonts);
            // The trailing END MARK comes back as a separate result with ContainMark set, after
            // which the sheet is at its end.
            PASLyricChordLabels end = note.Next(fonts);
            Assert.True(end.ContainMark);
            Assert.True(note.NoteIsEnd);

            using (var form = new Form())
            {
                form.Show();
                foreach (var labels in new[] { lcl.PrimaryNoteLabels, lcl.SecondaryNoteLabels })
                {
                    form.Controls.AddRange(labels.LyricLabels.Concat(labels.ChordLabels).Concat(labels.SharpOrFlatLabels).ToArray());
                    labels.LyricCount = labels.LyricLabels.Count;
                    labels.ChordCount = labels.ChordLabels.Count;
                    labels.LyricColor = Color.Red;
                    labels.ChordColor = Color.Blue;
                    labels.BackColor = Color.Black;
                    // After Location is set, each sharp/flat label sits left of its chord, chords
                    // and lyrics run left to right, and lyrics sit below the chord row.
                    labels.Location = new PointF(10, 10);

                    Assert.Equal(new[] { "Hello", "world", "again" }, labels.LyricLabels.Select(l => l.Text));
                    Assert.Equal(new[] { "Cm", "F" }, labels.ChordLabels.Select(l => l.Text));
                    Assert.Equal("#", labels.SharpOrFlatLabels[0].Text);
                    Assert.True(labels.SharpOrFlatLabels[0].Visible);
                    Assert.False(labels.SharpOrFlatLabels[1].Visible);
                    Assert.True(labels.LyricLabels.Concat(labels.ChordLabels).All(l => l.Visible && l.BackColor == Color.Black));
                    Assert.True(labels.SharpOrFlatLabels[0].Left < labels.ChordLabels[0].Left);
                    Assert.True(labels.ChordLabels[0].Left < labels.ChordLabels[1].Left);
                    Assert.True(labels.LyricLabels[0].Left < labels.LyricLabels[1].Left);
                    Assert.True(labels.LyricLabels.All(l => l.ForeColor == Color.Red && l.Top > labels.ChordLabels[0].Top));
                    Assert.True(labels.ChordLabels.Concat(labels.SharpOrFlatLabels).All(l => l.ForeColor == Color.Blue));
                }
                // The primary and secondary sets carry the same text and differ only in the fonts
                // taken from LyricChordFont.
                Assert.True(lcl.PrimaryNoteLabels.LyricLabels.All(l => l.Font == fonts.PrimaryLyricsFont));
                Assert.True(lcl.PrimaryNoteLabels.ChordLabels.All(l => l.Font == fonts.PrimaryChordFont));
                Assert.True(lcl.SecondaryNoteLabels.LyricLabels.All(l => l.Font == fonts.SecondaryLyricsFont));
                Assert.True(lcl.SecondaryNoteLabels.ChordLabels.All(l => l.Font == fonts.SecondaryChordFont));
            }

            // A chord line whose lyric line ends the sheet is joined to it.
            lcl = Load(WriteSheet("G D", "la|la")).Next(fonts);
            // As above, the secondary set holds this block's own lyrics: two labels for la|la.
            Assert.Equal(2, lcl.SecondaryNoteLabels.LyricLabels.Count);
            note.Abort();
        }
    }
}
