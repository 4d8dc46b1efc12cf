/*
 * Compares the file version of the application's executable with a version string fetched as JSON
 * from a remote text file, and reports whether the two differ. Any failure, local or remote,
 * yields false.
 */
using Newtonsoft.Json;
using System;

namespace NoteBoardLibrary
{
    public class CheckProgrammVersion
    {
        /// <summary>
        /// 获取版本号的服务URL
        /// </summary>
        public static string VersionService = "https://updates.example/NoteBoard/master/ver.txt";

        /// <summary>
        /// 是否有新版本
        /// </summary>
        /// <returns></returns>
        public static bool HasNewVersion()
        {
            try
            {
                //得到当前程序版本号
                string currentPath = AppDomain.CurrentDomain.BaseDirectory + "\\NoteBoardForChordLyrics.exe";
                // FileVersion is null for a file without a version resource; the Trim below then
                // throws and the outer catch returns false.
                string currentVersion = System.Diagnostics.FileVersionInfo.GetVersionInfo(currentPath).FileVersion;

                //从网上得到最新版本号
                VersionInfo latestVersionInfo;
                try
                {
                    // Failures of the request or of the JSON parsing are logged before returning
                    // false; errors outside this block return false without a log.
                    string verInfo = MeltemexServiceHelper.HttpRequest(VersionService, RequestMethod.GET, null);
                    latestVersionInfo = JsonConvert.DeserializeObject<VersionInfo>(verInfo);
                }
                catch (Exception ex)
                {
                    Logs.WriteLogWithTime("error", "检测版本信息出错，无法获取最新版本信息\n" + ex.Message);
                    return false;
                }

                //判断版本号是否相同
                return currentVersion.Trim() != latestVersionInfo.version.Trim();
            }
            catch
            {
                return false;
            }
        }
    }
}
