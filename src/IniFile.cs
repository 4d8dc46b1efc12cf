/*
 * Reads and writes an INI file at a fixed path through the Windows kernel32 profile functions.
 * Writes and section deletes go straight to WritePrivateProfileString. Reads go through
 * GetPrivateProfileString, either into a fixed text buffer for one value or into a byte buffer
 * whose null-separated list is split and stripped of entries starting with '#'. The section-name
 * overloads all start from the full section list and narrow it by substring and, optionally, by
 * length.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;

namespace NoteBoardLibrary
{
    public class IniFile
    {
        /// <summary>
        /// Set by the constructor and passed to every native call, so changing it points later
        /// reads and writes at another file.
        /// </summary>
        public string path;

        /// <summary>
        /// No CharSet is given, so strings are marshaled as ANSI.
        /// </summary>
        [DllImport("kernel32")]
        private static extern long WritePrivateProfileString(string section, string key, string val, string filePath);
        [DllImport("kernel32")]
        private static extern int GetPrivateProfileString(string section, string key, string def, StringBuilder retVal, int size, string filePath);

        /// <summary>
        /// The byte array overload is used for lists, because the result holds several
        /// null-terminated strings and a StringBuilder would keep only the first.
        /// </summary>
        [DllImport("kernel32")]
        private static extern int GetPrivateProfileString(string section, string key, string def, byte[] retVal, int size, string filePath);

        public IniFile(string INIPath)
        {
            path = INIPath;
        }

        public void IniWriteValue(string Section, string Key, string Value)
        {
            WritePrivateProfileString(Section, Key, Value, this.path);
        }

        public void IniDeleteSection(string section)
        {
            // A null key and value make WritePrivateProfileString remove the whole section.
            WritePrivateProfileString(section, null, null, this.path);
        }

        public string IniReadValue(string Section, string Key)
        {
            // The buffer holds 255 characters including the terminating null, so longer values
            // come back cut to 254.
            StringBuilder temp = new StringBuilder(255);
            GetPrivateProfileString(Section, Key, "", temp, 255, this.path);
            return temp.ToString();
        }

        public string[] IniReadValues(string section, string key)
        {
            byte[] temp = new byte[1024];
            // i is the count of bytes copied, without the final null, so only real data is decoded
            // below.
            int i = GetPrivateProfileString(section, key, "", temp, temp.Length, this.path);
            string localString = Encoding.Default.GetString(temp, 0, i);
            var array = localString.Split(new char[] { '\0' }, StringSplitOptions.RemoveEmptyEntries);
            var lst = new List<string>();
            foreach (var text in array)
            {
                // Entries whose trimmed text starts with '#' are dropped; for example,
                // "a\0#b\0c\0" yields ["a", "c"].
                if (!text.Trim().StartsWith("#"))
                    lst.Add(text);
            }
            return lst.ToArray();
        }

        public string[] IniReadSections()
        {
            byte[] temp = new byte[65536];
            // A null section asks for the names of all sections, each null-terminated.
            int i = GetPrivateProfileString(null, null, null, temp, temp.Length, this.path);
            List<string> lst = new List<string>();
            string lcs = Encoding.Default.GetString(temp, 0, i);
            var array = lcs.Split(new char[] { '\0' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (var text in array)
            {
                if (!text.Trim().StartsWith("#"))
                    lst.Add(text);
            }
            return lst.ToArray();
        }

        public string[] IniReadSections(string sectionKey)
        {
            var array = IniReadSections();
            // The match is a case-sensitive substring test; "Song" keeps both "Song1" and
            // "MySong".
            return array.Where(s => s.Contains(sectionKey)).ToArray();
        }

        public string[] IniReadSections(string sectionKey, int resultLength)
        {
            var array = IniReadSections();
            // With sectionKey "Song" and resultLength 5, "Song1" is kept but "Song12" is not.
            return array.Where(s => resultLength == s.Length && s.Contains(sectionKey)).ToArray();
        }

        public string[] IniReadSections(string sectionKey, int[] resultLength)
        {
            var array = IniReadSections();
            // A name is kept when its length equals any entry of resultLength and it contains
            // sectionKey.
            return array.Where(s => resultLength.Contains(s.Length) && s.Contains(sectionKey)).ToArray();
        }
    }
}
