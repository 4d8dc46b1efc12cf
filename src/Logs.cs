/*
 * Appends one line to a per-day text file in a logs folder under the application's base directory,
 * creating the folder on first use. The file name is the given prefix followed by today's date as
 * yyyy-MM-dd and .txt, so the prefix "error" starts a new file each day. The two methods differ
 * only in that WriteLogWithTime puts the wall-clock time and a tab in front of the message.
 */
using System;
using System.IO;

namespace NoteBoardLibrary
{
    public class Logs
    {
        public static void WriteLog(string FileName, string message)
        {
            #region 目录操作写日志
            // The folder is found by plain string concatenation, so it sits directly under the
            // base directory path.
            string appPath = AppDomain.CurrentDomain.BaseDirectory + "logs";

            if (!Directory.Exists(appPath))
                Directory.CreateDirectory(appPath);

            //这样相当于可以覆盖写文件，但是不影响其他的进程写日志
            FileStream fs = new FileStream(appPath + @"\" + FileName + DateTime.Today.ToString("yyyy-MM-dd") + ".txt", FileMode.OpenOrCreate, FileAccess.Write, FileShare.ReadWrite);
            // The writer buffers text, so nothing reaches the file until it is closed in the
            // finally block.
            StreamWriter sw = new StreamWriter(fs);
            try
            {
                //发生写入
                fs.Seek(0, SeekOrigin.End);
                // Seeking to the end first turns the write into an append; without it the message
                // would overwrite the start of the file.
                sw.WriteLine(message);
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                if (sw != null)
                    sw.Close();

                // Closing the writer has already flushed and closed fs; this second close has no
                // further effect.
                fs.Close();
            }

            #endregion
        }

        public static void WriteLogWithTime(string FileName, string message)
        {
            #region 目录操作写日志
            string appPath = AppDomain.CurrentDomain.BaseDirectory + "logs";

            if (!Directory.Exists(appPath))
                Directory.CreateDirectory(appPath);

            //这样相当于可以覆盖写文件，但是不影响其他的进程写日志
            FileStream fs = new FileStream(appPath + @"\" + FileName + DateTime.Today.ToString("yyyy-MM-dd") + ".txt", FileMode.OpenOrCreate, FileAccess.Write, FileShare.ReadWrite);

            StreamWriter sw = new StreamWriter(fs);
            try
            {
                //发生写入
                fs.Seek(0, SeekOrigin.End);
                // For example message "started" at 14:05:09 is written as 14:05:09, a tab, then
                // started.
                sw.WriteLine(DateTime.Now.ToString("HH:mm:ss") + '\t' + message);
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                if (sw != null)
                    sw.Close();

                fs.Close();
            }

            #endregion
        }
    }
}
