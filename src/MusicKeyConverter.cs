/*
 * Turns a key's MusicKeys value into its display name, writing sharps with a leading '#' and flats
 * with a leading 'b'.
 */
namespace NoteBoardLibrary
{
    public class MusicKeyConverter
    {
        /// <summary>
        /// Reads only keyInfo.Key, so a null keyInfo throws; for example MusicKeys.FSharp gives
        /// "#F" and MusicKeys.BMarkDown gives "bB".
        /// </summary>
        public static string KeyToString(MusicKeyInfo keyInfo)
        {
            switch (keyInfo.Key)
            {
                case MusicKeys.C:
                    return "C";
                case MusicKeys.CSharp:
                    return "#C";
                case MusicKeys.D:
                    return "D";
                case MusicKeys.EMarkDown:
                    return "bE";
                case MusicKeys.E:
                    return "E";
                case MusicKeys.F:
                    return "F";
                case MusicKeys.FSharp:
                    return "#F";
                case MusicKeys.G:
                    return "G";
                case MusicKeys.AMarkDown:
                    return "bA";
                case MusicKeys.A:
                    return "A";
                case MusicKeys.BMarkDown:
                    return "bB";
                case MusicKeys.B:
                    return "B";
                // Any value outside the twelve named keys yields null.
                default:
                    return null;
            }
        }
    }
}
