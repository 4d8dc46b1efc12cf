using System.Collections.Generic;
using System.Drawing;
using Xunit;

namespace NoteBoardLibrary.Tests
{
    /// <summary>
    /// LyricChordFont and LyricChordColor as a host tracks font and colour choices.
    /// </summary>
    public class DisplayTests
    {
        [Fact]
        public void FontChoicesRaiseFontChangedWithTheirType()
        {
            var fonts = new LyricChordFont();
            var seen = new List<FontChangedEventArgs>();
            fonts.FontChanged += (s, e) => seen.Add(e);
            var font = new Font(FontFamily.GenericSansSerif, 12f);
            fonts.PrimaryLyricsFont = font;
            fonts.PrimaryChordFont = font;
            fonts.SecondaryLyricsFont = font;
            fonts.SecondaryChordFont = font;
            fonts.PrimaryMusicFont = font;
            fonts.SecondaryMusicFont = font;
            fonts.MarkFont = font;

            Assert.Equal("PrimaryLyrics,PrimaryChord,SecondaryLyric,SecondaryChord,PrimaryMusic,SecondaryMusic,Mark",
                string.Join(",", seen.ConvertAll(e => e.Type)));
            Assert.Null(seen[0].OldFont);
            Assert.Same(font, seen[0].NewFont);

            fonts.KeepFontSize = true;
            fonts.PrimaryLyricsFont = new Font(FontFamily.GenericSerif, 30f, FontStyle.Bold);
            Assert.Equal(12f, fonts.PrimaryLyricsFont.Size);
            Assert.Equal(FontStyle.Bold, fonts.PrimaryLyricsFont.Style);
            Assert.Same(font, seen[7].OldFont);
        }

        [Fact]
        public void ChangeFontSizeRoundsUp()
        {
            var font = new Font(FontFamily.GenericSansSerif, 9f, FontStyle.Italic);
            Assert.Equal(11f, LyricChordFont.ChangeFontSize(font, 10.2f).Size);
            Assert.Equal(12f, LyricChordFont.ChangeFontSize(font, 12f).Size);
            Assert.Equal(FontStyle.Italic, LyricChordFont.ChangeFontSize(font, 12f).Style);
        }

        [Fact]
        public void ColourChoicesRaiseColorChangedWithTheirType()
        {
            var colors = new LyricChordColor();
            var seen = new List<ColorChangedEventArgs>();
            colors.ColorChanged += (s, e) => seen.Add(e);
            colors.PrimaryLyricsColor = Color.Red;
            colors.PrimaryChordColor = Color.Green;
            colors.SecondaryLyricsColor = Color.Blue;
            colors.SecondaryChordColor = Color.Yellow;
            colors.MarkColor = Color.Purple;

            Assert.Equal("PrimaryLyrics,PrimaryChord,SecondaryLyric,SecondaryChord,Mark", string.Join(",", seen.ConvertAll(e => e.Type)));
            Assert.Equal(new[] { Color.Red, Color.Green, Color.Blue, Color.Yellow, Color.Purple }, seen.ConvertAll(e => e.NewColor));
            Assert.Equal(Color.Purple, colors.MarkColor);
        }
    }
}
