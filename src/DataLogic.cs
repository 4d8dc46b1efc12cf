/*
 * Wraps one SQLite file, database.db, behind a DatabaseAdapter and answers lookups on musical keys
 * and on lyric entries. Each query method first calls OpenDatabase, which opens the connection if
 * needed, stamps the time of use and starts a 60-second timer. The timer's Elapsed handler closes
 * the connection once it has gone unused for longer than that interval. Most methods catch their
 * own exceptions and return result objects with a success flag and a message. SearchLcis joins
 * database rows with one HTTP request per file, and UpdateMeltemexContents reports each item
 * through an event.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Timers;

namespace NoteBoardLibrary
{
    /// <summary>
    /// 数据逻辑
    /// </summary>
    public class DataLogic
    {
        #region 数据

        #region other

        /// <summary>
        /// 断开数据库连接超时时间（秒）
        /// </summary>
        private const int disconnectTimerInterval = 60;

        /// <summary>
        /// 断开数据库连接超时定时器
        /// </summary>
        private Timer disconnectTimer;

        /// <summary>
        /// 上次操作数据库的时间
        /// </summary>
        private DateTime dtLastHandleDb;

        /// <summary>
        /// 数据库适配器
        /// </summary>
        private DatabaseAdapter database;

        /// <summary>
        /// 歌词更新
        /// </summary>
        public event EventHandler<MeltemexContentsUpdatedEventArgs> MeltemexContentsUpdated;

        /// <summary>
        /// 歌词更新
        /// </summary>
        /// <param name="e"></param>
        protected void OnMeltemexContentsUpdated(MeltemexContentsUpdatedEventArgs e)
        {
            // Handlers run on the thread that called UpdateMeltemexContents.
            MeltemexContentsUpdated?.Invoke(this, e);
        }

        public double OADateMin = -657434d;

        #endregion

        #endregion
        /// <summary>
        /// The timer is only configured here; it stays off until the first OpenDatabase call
        /// enables it.
        /// </summary>
        public DataLogic()
        {
            #region 断开连接超时定时器

            disconnectTimer = new Timer();
            // AutoReset makes it tick every interval until disabled; 60 * 1000 gives 60000 ms.
            disconnectTimer.AutoReset = true;
            disconnectTimer.Interval = disconnectTimerInterval * 1000;
            // System.Timers.Timer raises Elapsed on a thread-pool thread, not on the thread that
            // made the query.
            disconnectTimer.Elapsed += disconnectTimer_Elapsed;

            #endregion

            #region 数据库连接

            string dbPath = DatabaseAdapter.GetSqliteConnString("database.db", "");
            database = new DatabaseAdapter(dbPath, DbType.Sqlite);

            #endregion
        }

        /// <summary>
        /// 执行函数逻辑
        /// </summary>
        private void Function()
        {
            string sql = string.Empty;

            try
            {
                // Opening first also refreshes the idle stamp, so the timer keeps the connection
                // for at least one more interval while the transaction runs.
                OpenDatabase();

                #region 示例

                sql = "UPDATE `Child` SET `State`=0 WHERE `Id`={0}";

                // The inner catch rolls back when the statement or the commit fails; the outer
                // catch handles failures to open the database or to begin the transaction.
                database.BeginTransaction();
                try
                {
                    database.ExecuteNonQuery(sql);

                    database.CommitTransaction();
                }
                catch (Exception ex)
                {
                    database.RollbackTransaction();
                    Logs.WriteLogWithTime("error", "Function failed. " + ex.Message);
                }

                #endregion
            }
            catch (Exception ex)
            {
                Logs.WriteLogWithTime("error", "function:Function. " + ex.Message);
            }
        }

        public void Abort()
        {
            //关闭连接
            disconnectTimer.Enabled = false;
            // With the timer stopped, nothing closes or reopens the connection on its own; a later
            // query method reopens it and restarts the timer through OpenDatabase.
            database.Close();
        }

        #region 歌曲调性相关

        /// <summary>
        /// 匹配调性名称
        /// </summary>
        /// <param name="key">要匹配的字符串</param>
        /// <returns></returns>
        public KeyResult MatchKey(string key)
        {
            string sql = string.Empty;

            try
            {
                OpenDatabase();

                // The input is trimmed and lower-cased, so " C#m " is looked up as "c#m". Single
                // quotes are doubled because the value sits inside '...'. A null key throws inside
                // the try and comes back as a failed result carrying the exception message.
                sql = string.Format("SELECT a.`KeyId`,a.`Type`,a.`PitchId`,b.`Name`,b.`IsDefault` FROM `Dict_KeysMatch` a LEFT JOIN `Dict_Keys` b ON a.`KeyId`=b.`KeyId` AND a.`PitchId`=b.`PitchId` WHERE `MatchString`='{0}'", EscapeSql(key.Trim().ToLower(), '\''));
                DataTable dt = database.GetDataSet(sql).Tables[0];
                // Only the first returned row is used when several share the match string.
                if (dt.Rows.Count > 0)
                {
                    int keyId, type, pitchId;
                    // KeyId, Type and PitchId come from Dict_KeysMatch. A value that does not
                    // parse as an integer makes the call report no match instead of throwing.
                    if (!int.TryParse(dt.Rows[0]["KeyId"].ToString(), out keyId))
                        return new KeyResult(false, "未找到匹配项", key);

                    if (!int.TryParse(dt.Rows[0]["Type"].ToString(), out type))
                        return new KeyResult(false, "未找到匹配项", key);

                    if (!int.TryParse(dt.Rows[0]["PitchId"].ToString(), out pitchId))
                        return new KeyResult(false, "未找到匹配项", key);

                    int isDefault = 0;
                    // IsDefault and Name come from the LEFT JOINed Dict_Keys row. Without such a
                    // row, TryParse fails and isDefault stays 0, so the key is reported as not
                    // default and the name comes back empty.
                    int.TryParse(dt.Rows[0]["IsDefault"].ToString(), out isDefault);

                    // The integers are cast to MusicKeys, MusicKeyType and PitchNames without a
                    // range check, so an id outside those enums passes through as an unnamed enum
                    // value.
                    return new KeyResult(true, "成功", key, new MusicKeyInfo((MusicKeys)keyId, (MusicKeyType)type, (PitchNames)pitchId, dt.Rows[0]["name"].ToString(), isDefault == 1));
                }

                return new KeyResult(false, "未找到匹配项", key);
            }
            catch (Exception ex)
            {
                return new KeyResult(false, ex.Message, key);
            }
        }

        /// <summary>
        /// 得到调性名称
        /// </summary>
        /// <param name="keyId">调性id</param>
        /// <returns></returns>
        public KeyResult GetDefaultKey(int keyId)
        {
            // keyId is an int, so it is formatted into the SQL without escaping. The WHERE admits
            // only the default spelling of that key.
            string sql = string.Format("SELECT a.`KeyId`,b.`Type`,a.`PitchId`,a.`Name`  FROM `Dict_Keys` a LEFT JOIN `Dict_KeysMatch` b ON a.`KeyId`=b.`KeyId` AND a.`PitchId`=b.`PitchId` WHERE a.`KeyId`={0} AND a.`IsDefault`=1", keyId);
            try
            {
                OpenDatabase();

                DataTable dt = database.GetDataSet(sql).Tables[0];
                if (dt.Rows.Count > 0)
                {
                    int type, pitchId;
                    // Type comes from the LEFT JOINed Dict_KeysMatch. If no match row exists, the
                    // value does not parse and the call reports no match.
                    if (!int.TryParse(dt.Rows[0]["Type"].ToString(), out type))
                        return new KeyResult(false, "未找到匹配项", keyId);

                    if (!int.TryParse(dt.Rows[0]["PitchId"].ToString(), out pitchId))
                        return new KeyResult(false, "未找到匹配项", keyId);

                    // IsDefault is passed as true without reading the column, because the WHERE
                    // already requires IsDefault=1.
                    return new KeyResult(true, "成功", keyId, new MusicKeyInfo((MusicKeys)keyId, (MusicKeyType)type, (PitchNames)pitchId, dt.Rows[0]["name"].ToString(), true));
                }

                return new KeyResult(false, "未找到匹配项", keyId);
            }
            catch (Exception ex)
            {
                return new KeyResult(false, ex.Message, keyId);
            }
        }

        /// <summary>
        /// 得到全部调性，包含默认调性（英文＃值和英文b值）
        /// </summary>
        /// <returns></returns>
        public KeyListResult GetAllKeyNames()
        {
            // DISTINCT removes rows that the join repeats when several match strings share a key,
            // pitch and Type; the list follows Dict_Keys.Id order.
            string sql = "SELECT DISTINCT a.`KeyId`,a.`Name`,a.`PitchId`,a.`IsDefault`,b.`Type` FROM `Dict_Keys` a LEFT JOIN `Dict_KeysMatch` b ON a.`KeyId`=b.`KeyId` AND a.`PitchId`=b.`PitchId` ORDER BY a.`Id`";
            List<MusicKeyInfo> ret = new List<MusicKeyInfo>();
            try
            {
                OpenDatabase();

                DataTable dt = database.GetDataSet(sql).Tables[0];
                MusicKeyInfo mki;
                foreach (DataRow dr in dt.Rows)
                {
                    mki = new MusicKeyInfo();
                    mki.Key = (MusicKeys)int.Parse(dr["KeyId"].ToString());
                    mki.Name = dr["Name"].ToString();
                    mki.IsDefault = dr["IsDefault"].ToString().Trim() == "1";
                    mki.Pitch = (PitchNames)int.Parse(dr["PitchId"].ToString());
                    // Here int.Parse throws on an empty value, so a single Dict_Keys row with no
                    // Dict_KeysMatch partner fails the whole call with that exception's message.
                    mki.Type = (MusicKeyType)int.Parse(dr["Type"].ToString());
                    ret.Add(mki);
                }

                return new KeyListResult(true, "成功", null, ret);
            }
            catch (Exception ex)
            {
                // Entries read before the exception are dropped; no partial list is returned.
                return new KeyListResult(false, ex.Message, null);
            }
        }

        /// <summary>
        /// 得到双升或双降表示的名称
        /// </summary>
        /// <param name="name">双升或双降表示的名称</param>
        /// <returns></returns>
        public NameResult GetDoubleMarkConvertName(string name)
        {
            // Both prefixes are two characters, so a letter must follow; "##" or "bb" alone is a
            // format error. name is used before the try, so a null name throws to the caller.
            if (!(name.StartsWith("##") || name.StartsWith("bb")) || name.Length < 3)
                return new NameResult(false, "格式错误", name);

            //得到调性类型（升或降号）和调性名称（##显示类型为升号）
            MusicKeyType type = name.StartsWith("##") ? MusicKeyType.Sharp : MusicKeyType.MarkDown;
            string tableName = type == MusicKeyType.Sharp ? "SharpPitchNames" : "MarkDownPitchNames";

            //得到虚表为实表的调性
            string tempName = name.Substring(1, 2);
            // For "##F7" the code takes characters 1–2, "#F", lower-cases them to "#f" and looks
            // up their key id. The id is shifted by +1 for a sharp prefix or by +11 for a flat
            // one, taken modulo 12: id 11 + 1 gives 0, and 0 + 11 gives 11. Candidates are ranked
            // longest name first, then by how far their Type is from the requested type.
            string sql = string.Format("SELECT a.`Name` FROM `{0}` a LEFT JOIN `Dict_KeysMatch` b ON a.`KeyId`=b.`KeyId` AND b.`PitchId`=a.`PitchId` WHERE b.`KeyId`=(SELECT (`KeyId`+{1})%12 AS `KeyId` FROM `Dict_KeysMatch` WHERE `MatchString`='{2}') ORDER BY length(a.`Name`) DESC, abs(b.`Type`-{3})", tableName, type == MusicKeyType.Sharp ? 1 : 11, EscapeSql(tempName.ToLower(), '\''), (int)type);
            try
            {
                OpenDatabase();

                string ret = database.ExecuteScalar(sql);
                // The first three characters, the double accidental and its letter, are replaced
                // by the looked-up name while the rest stays, so "##F7" becomes that name followed
                // by "7".
                ret = name.Remove(0, 3).Insert(0, ret);
                return new NameResult(true, "成功", name, ret);
            }
            catch (Exception ex)
            {
                return new NameResult(false, ex.Message, name);
            }
        }

        /// <summary>
        /// 得到调性的音阶（I 至 VII 级和弦）
        /// </summary>
        /// <param name="keyInfo">调性</param>
        /// <returns></returns>
        public NamesResult GetMusicalScale(MusicKeyInfo keyInfo)
        {
            // The pitch tables are small and read whole, so no value is put into the SQL.
            string sql = "SELECT `KeyId`,`PitchId`,`Name` FROM `SharpPitchNames` UNION SELECT `KeyId`,`PitchId`,`Name` FROM `MarkDownPitchNames`";
            // Semitones of the major scale above the key; degrees II, III and VI are minor.
            int[] steps = { 0, 2, 4, 5, 7, 9, 11 };
            string[] names = new string[steps.Length];
            try
            {
                OpenDatabase();

                DataTable dt = database.GetDataSet(sql).Tables[0];
                for (int i = 0; i < steps.Length; i++)
                {
                    // Each degree is spelled on the next letter up from the key's letter.
                    int keyId = ((int)keyInfo.Key + steps[i]) % 12;
                    // Example with Key 7 and Pitch 5 at degree IV (i=3): keyId = (7+5)%12 = 0 and
                    // pitchId = (5-1+3)%7+1 = 1, so both values wrap round. For Pitch in 1..7 the
                    // result stays in 1..7.
                    int pitchId = ((int)keyInfo.Pitch - 1 + i) % 7 + 1;
                    // DataTable.Select filters rows already in memory, so the seven lookups need
                    // no further queries. The UNION lets either spelling table supply the name.
                    DataRow[] rows = dt.Select(string.Format("KeyId={0} AND PitchId={1}", keyId, pitchId));
                    // One missing spelling fails the whole scale; no partial list is returned.
                    if (rows.Length == 0)
                        return new NamesResult(false, "未找到匹配项", keyInfo);

                    names[i] = rows[0]["Name"].ToString() + (i == 1 || i == 2 || i == 5 ? "m" : "");
                }

                return new NamesResult(true, "成功", keyInfo, names);
            }
            catch (Exception ex)
            {
                return new NamesResult(false, ex.Message, keyInfo);
            }
        }

        #endregion

        /// <summary>
        /// 匹配歌曲
        /// </summary>
        /// <param name="name">要匹配的歌曲名</param>
        /// <returns></returns>
        public MeltemexInfoResult SearchLcis(string name)
        {
            string artist = string.Empty;
            string songName = string.Empty;
            // The text is split at its first space only: "abc def ghi" gives song name "abc" and
            // artist "def ghi". Without a space, everything is the song name and no artist filter
            // is added. A null name throws to the caller, since this runs before the try.
            if (name.Contains(" "))
            {
                artist = name.Substring(name.IndexOf(" ") + 1);
                songName = name.Substring(0, name.IndexOf(" "));
            }
            else
                songName = name;

            // %...% matches the text anywhere in the column; double quotes are doubled because the
            // values sit inside "...".
            string sql = string.Format("SELECT `FileName`,`Artists`,`SongName` FROM `Lcis` WHERE `SongName` LIKE \"%{0}%\"", EscapeSql(songName, '"'));
            if (!string.IsNullOrEmpty(artist))
                sql += string.Format(" AND `Artists` LIKE \"%{0}%\"", EscapeSql(artist, '"'));

            List<MeltemexInfo> ret = new List<MeltemexInfo>();
            try
            {
                OpenDatabase();

                // From here the rows are held in memory, so the idle timer closing the connection
                // during slow requests does not affect the loop.
                DataTable dt = database.GetDataSet(sql).Tables[0];

                string fileName;
                MeltemexInfo meltemex;
                foreach (DataRow dr in dt.Rows)
                {
                    fileName = dr["FileName"].ToString();
                    meltemex = new MeltemexInfo();

                    try
                    {
                        Console.WriteLine("[debug] [dataLogic] [0] [filename is {0}]", string.IsNullOrEmpty(fileName) ? "null" : "not null");

                        // The requests run one after another, one per matching row, to the service
                        // address followed by the stored file name.
                        var json = MeltemexServiceHelper.HttpRequest(ConstDatas.MeltemexService + fileName,
                            RequestMethod.GET, null);
                        Console.WriteLine("[debug] [dataLogic] [1] [json] [{0}]", json);

                        meltemex = Newtonsoft.Json.JsonConvert.DeserializeObject<MeltemexInfo>(json);

                        // A reply without a name or a download URL is logged with the message the
                        // service returned, and the row is skipped.
                        if (string.IsNullOrEmpty(meltemex.name) || string.IsNullOrEmpty(meltemex.download_url))
                        {
                            Console.WriteLine("[debug] [dataLogic] [2]");

                            Logs.WriteLogWithTime("error", string.Format("获取{0}文件错误. {1}", fileName, meltemex.message));
                            continue;
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failed request or unparsable JSON skips only this row, so one bad file
                        // does not fail the search.
                        Logs.WriteLogWithTime("error", string.Format("获取{0}文件错误异常. {1}", fileName, ex.Message));
                        continue;
                    }

                    // Artist and song name are taken from the database row, overwriting any values
                    // deserialized into those fields.
                    meltemex.artists = dr["Artists"].ToString();
                    meltemex.songName = dr["SongName"].ToString();
                    ret.Add(meltemex);
                }

                // Rows that were found in the database but all failed remotely give the same
                // "未找到歌词" result as finding no rows.
                if (ret.Count > 0)
                    return new MeltemexInfoResult(true, "成功", name, ret);

                return new MeltemexInfoResult(false, "未找到歌词", name);
            }
            catch (Exception ex)
            {
                return new MeltemexInfoResult(false, ex.Message, name);
            }
        }

        /// <summary>
        /// 更新歌词
        /// </summary>
        /// <param name="infos">要更新的列表</param>
        /// <returns></returns>
        public DataExecuteResult UpdateMeltemexContents(MeltemexInfo[] infos)
        {
            string sql = string.Empty;
            try
            {
                OpenDatabase();

                // Each item is handled separately, and the outcome is reported through
                // MeltemexContentsUpdated rather than the return value. Insert failures do not stop the
                // loop.
                foreach (var item in infos)
                {
                    // Each item renews the idle time, so the timer does not close the connection
                    // mid-loop.
                    OpenDatabase();
                    // Existence is checked by file name only; an existing entry is reported with
                    // success and "已存在", and its artist and song name stay as they are.
                    sql = string.Format("SELECT COUNT(1) FROM `Lcis` WHERE `FileName`=\"{0}\"", EscapeSql(item.name, '"'));
                    // A failure of this count query is not caught per item: it ends the loop at
                    // the outer catch, and later items get no event.
                    if (int.Parse(database.ExecuteScalar(sql)) > 0)
                        OnMeltemexContentsUpdated(new MeltemexContentsUpdatedEventArgs(true, "已存在", item));
                    else
                    {
                        // A null field becomes empty text, since EscapeSql passes null through and
                        // string.Format writes null as "".
                        sql = string.Format("INSERT INTO `Lcis`(`FileName`,`Artists`,`SongName`) VALUES(\"{0}\",\"{1}\",\"{2}\")", EscapeSql(item.name, '"'), EscapeSql(item.artists, '"'), EscapeSql(item.songName, '"'));
                        try
                        {
                            database.ExecuteNonQuery(sql);
                            OnMeltemexContentsUpdated(new MeltemexContentsUpdatedEventArgs(true, "成功", item));
                        }
                        catch (Exception ex)
                        {
                            OnMeltemexContentsUpdated(new MeltemexContentsUpdatedEventArgs(false, ex.Message, item));
                        }
                    }
                }

                // The result is true whenever the loop finishes, even if every insert failed;
                // per-item outcomes exist only in the events.
                return new DataExecuteResult(true, "完成", infos);
            }
            catch (Exception ex)
            {
                // A null infos also ends up here, because foreach over null throws inside the try.
                return new DataExecuteResult(false, ex.Message, infos);
            }
        }

        /// <summary>
        /// 转义SQL字符串中的引号
        /// </summary>
        /// <param name="value">原字符串</param>
        /// <param name="quote">包围字符串的引号</param>
        /// <returns></returns>
        private static string EscapeSql(string value, char quote)
        {
            // A quote inside a literal is written as two quotes: with quote '\'' the value it's
            // becomes it''s. Only the given quote character is changed, and null comes back as
            // null.
            return value?.Replace(quote.ToString(), new string(quote, 2));
        }

        /// <summary>
        /// 打开数据库
        /// </summary>
        private void OpenDatabase()
        {
            //打开数据库
            if (!database.IsConnected)
                database.Open();

            // The stamp is taken on every call, so idle time counts from the last use, not from
            // when the connection was opened; disconnectTimer_Elapsed compares against it.
            dtLastHandleDb = DateTime.Now;
            // The timer runs only between a call here and the tick at which the Elapsed handler
            // closes an idle connection.
            if (!disconnectTimer.Enabled)
                disconnectTimer.Enabled = true;
        }

        /// <summary>
        /// 定时关闭数据库连接
        /// 节省资源
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void disconnectTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            DateTime now = DateTime.Now;
            // Trace: with the timer enabled at t=0 it ticks at 60 and 120. If the last use was at
            // t=30, the tick at 60 tests 90 < 60 and keeps the connection. The tick at 120 tests
            // 90 < 120 and closes it, so a connection closes between 60 and 120 seconds after its
            // last use.
            if (database.IsConnected && dtLastHandleDb.AddSeconds(disconnectTimerInterval) < now)
            {
                database.Close();
                // Once the connection is closed, the timer stops; the next OpenDatabase reopens
                // the connection and starts the timer again.
                disconnectTimer.Enabled = false;
            }
        }
    }
}
