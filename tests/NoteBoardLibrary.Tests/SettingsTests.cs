/*
 * Checks persistence and logging helpers against real files. NoteConfig settings are written to a
 * config file beside the test assembly and read back by a new instance. IniFile writes sections to
 * a temporary ini, then filters, lists and deletes them. Logs writes lines into a dated file under
 * a logs folder. The two NoteConfig tests share ConfigPath and delete it before they start, so no
 * settings left from an earlier run can leak in.
 */
using System;
using System.Drawing;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

namespace NoteBoardLibrary.Tests
{
    /// <summary>
    /// NoteConfig and IniFile through the kernel32 stand-in, and Logs.
    /// </summary>
    public class SettingsTests
    {
        private static readonly string ConfigPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, NoteConfig.ConfigFile);

        [Fact]
        public void NoteConfigKeepsEverySettingAcrossInstances()
        {
            // File.Delete does not throw when the file is absent, so this works on a clean run
            // too.
            File.Delete(ConfigPath);
            var config = new NoteConfig
            {
                BackColor = Color.FromArgb(10, 20, 30),
                ForeColor = Color.FromArgb(200, 210, 220),
                PrimaryColor = Color.FromArgb(1, 2, 3),
                SecondaryColor = Color.FromArgb(4, 5, 6),
                MarkColor = Color.FromArgb(7, 8, 9),
                StatusColor = Color.FromArgb(11, 12, 13),
                LyricFont = new Font(FontFamily.GenericSansSerif, 14f, FontStyle.Bold | FontStyle.Italic),
                FontAutoSize = true,
                MeltemexOnly = true,
            };
            config.WriteIniFile();
            // Writing derives LyricFontStyle from the font: Bold | Italic is stored as the
            // comma-joined names "Bold,Italic".
            Assert.Equal("Bold,Italic", config.LyricFontStyle);

            // Nothing is read explicitly, so the assertions below only pass if constructing a
            // NoteConfig loads the file written above.
            var read = new NoteConfig();
            Assert.Equal(config.BackColor.ToArgb(), read.BackColor.ToArgb());
            // BackColor3 is not assigned above, so this checks that whatever value it takes
            // survives the round trip.
            Assert.Equal(config.BackColor3.ToArgb(), read.BackColor3.ToArgb());
            Assert.Equal(config.ForeColor.ToArgb(), read.ForeColor.ToArgb());
            Assert.Equal(config.PrimaryColor.ToArgb(), read.PrimaryColor.ToArgb());
            Assert.Equal(config.SecondaryColor.ToArgb(), read.SecondaryColor.ToArgb());
            Assert.Equal(config.MarkColor.ToArgb(), read.MarkColor.ToArgb());
            Assert.Equal(config.StatusColor.ToArgb(), read.StatusColor.ToArgb());
            Assert.Equal(config.LyricFont.FontFamily.Name, read.LyricFont.FontFamily.Name);
            Assert.Equal(14f, read.LyricFont.Size);
            Assert.Equal(FontStyle.Bold | FontStyle.Italic, read.LyricFont.Style);
            Assert.True(read.FontAutoSize);
            Assert.True(read.MeltemexOnly);
            // StartWindow was never set, and it reads back as (-1, -1, 0, 0).
            Assert.Equal(new Rectangle(-1, -1, 0, 0), read.StartWindow);
            File.Delete(ConfigPath);
        }

        [Fact]
        public void NoteConfigWithoutFileUsesFallbackFont()
        {
            File.Delete(ConfigPath);
            var config = new NoteConfig();
            // With no file present, reading must fall back to a 20pt regular font with auto size
            // off, and the last check confirms that reading does not create the file.
            config.ReadIniFile();
            Assert.Equal(20f, config.LyricFont.Size);
            Assert.Equal(FontStyle.Regular, config.LyricFont.Style);
            Assert.False(config.FontAutoSize);
            Assert.False(File.Exists(ConfigPath));
        }

        [Fact]
        public void IniFileFiltersSectionsAndListsKeys()
        {
            // A fresh file name keeps sections written by other runs out of the results.
            string path = Path.Combine(Path.GetTempPath(), "ini-" + Guid.NewGuid().ToString("N") + ".ini");
            var ini = new IniFile(path);
            // The names exercise the filter: Song1, Song12 and MySong1 contain "Song", Other does
            // not, and #Song2 contains it but is still excluded, just as the key #Hidden is left
            // out of the key list.
            foreach (var section in new[] { "Song1", "Song12", "MySong1", "Other", "#Song2" })
                ini.IniWriteValue(section, "Name", section);
            ini.IniWriteValue("Song1", "Artist", "A");
            ini.IniWriteValue("Song1", "#Hidden", "H");

            Assert.Equal(new[] { "Song1", "Song12", "MySong1" }, ini.IniReadSections("Song"));
            // The expected results follow the name lengths: with 5 only Song1 (5 characters) is
            // kept, while Song12 (6) and MySong1 (7) are dropped; with {5, 7} Song1 and MySong1
            // are kept.
            Assert.Equal(new[] { "Song1" }, ini.IniReadSections("Song", 5));
            Assert.Equal(new[] { "Song1", "MySong1" }, ini.IniReadSections("Song", new[] { 5, 7 }));
            // A null key lists the section's keys in the order they were written.
            Assert.Equal(new[] { "Name", "Artist" }, ini.IniReadValues("Song1", null));
            Assert.Equal("A", ini.IniReadValue("Song1", "Artist"));

            ini.IniDeleteSection("Song1");
            Assert.Equal(new[] { "Song12", "MySong1" }, ini.IniReadSections("Song"));
            // After the section is deleted, its values read back as an empty string, while other
            // sections keep theirs.
            Assert.Equal("", ini.IniReadValue("Song1", "Artist"));
            Assert.Equal("Other", ini.IniReadValue("Other", "Name"));
            File.Delete(path);
        }

        [Fact]
        public void LogsWriteLinesBesideTheAssembly()
        {
            string name = "test" + Guid.NewGuid().ToString("N");
            Logs.WriteLogWithTime(name, "timed message");
            Logs.WriteLog(name, "plain message");
            // The path is rebuilt as name + yyyy-MM-dd + ".txt" under logs beside the assembly.
            string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "logs", name + DateTime.Today.ToString("yyyy-MM-dd") + ".txt");
            string[] lines = File.ReadAllLines(file);
            // The timed line starts with a two-digit hour:minute:second stamp and a tab; the plain
            // line holds only the text.
            Assert.Matches(new Regex(@"^\d\d:\d\d:\d\d\ttimed message$"), lines[0]);
            Assert.Equal("plain message", lines[1]);
            File.Delete(file);
        }
    }
}
