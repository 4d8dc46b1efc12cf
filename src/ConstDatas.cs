/*
 * Holds the GitHub contents-API base address as a mutable static string.
 */
namespace NoteBoardLibrary
{
    public class ConstDatas
    {
        public ConstDatas()
        {
        }
        public static string MeltemexService = "https://api.github.com/repos/selvotor/meltemex/contents/";
    }
}
