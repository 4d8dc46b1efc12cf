/*
 * Wraps one of three ADO.NET providers (SQL Server, OLE DB for Excel workbooks, SQLite), chosen
 * once by the DbType passed to the constructor, behind a single set of methods. Every instance
 * method branches on databaseType and touches only that provider's connection and transaction
 * fields. The expected order is construct, Open, optionally BeginTransaction, run GetDataSet,
 * ExecuteScalar, ExecuteNonQuery or HasRows, then CommitTransaction or RollbackTransaction, and
 * Close. For any other DbType no connection object is made and every branch is skipped. The static
 * helpers only build connection strings and hold no state.
 */
using System;
using System.Data.SqlClient;
using System.Data;
using System.Data.OleDb;
using System.Data.SQLite;

namespace NoteBoardLibrary
{
    /// <summary>   
    /// 数据库操作帮助类   
    /// </summary>   
    public class DatabaseAdapter
    {
        /// <summary>
        /// Set once in the constructor; every method uses it to pick which of the three field pairs
        /// below is live.
        /// </summary>
        private DbType databaseType;
        /// <summary>
        /// Kept so SetConnectionString can rebuild the live connection; the connection objects are
        /// built from it.
        /// </summary>
        private string ConnectionString;

        //管理SqlServer
        private SqlConnection connection;
        /// <summary>
        /// Null until BeginTransaction; commands copy whatever this holds, so null means the
        /// command runs outside a transaction.
        /// </summary>
        private SqlTransaction transaction;

        //管理Excel
        private OleDbConnection oleConnection;
        private OleDbTransaction oleTransaction;

        //管理SQLite
        private SQLiteConnection sqliteConnection;
        private SQLiteTransaction sqliteTransaction;


        /// <summary>
        /// True only when the live provider's connection exists and its state is exactly Open, so
        /// Connecting, Executing or Broken all read as false; a DbType with no branch always gives
        /// false.
        /// </summary>
        public bool IsConnected
        {
            get
            {
                if(databaseType == DbType.SqlServer)
                {
                    if (connection != null)
                        return connection.State == ConnectionState.Open;
                    else
                        return false;
                }
                else if(databaseType == DbType.Excel)
                {
                    if (oleConnection != null)
                        return oleConnection.State == ConnectionState.Open;
                    else
                        return false;
                }
                else if(databaseType == DbType.Sqlite)
                {
                    if (sqliteConnection != null)
                        return sqliteConnection.State == ConnectionState.Open;
                    else
                        return false;
                }

                return false;
            }
        }
        /// <summary>
        /// 访问数据库连接对象
        /// </summary>
        public Object Connection
        {
            // Typed as object so one property can serve three providers; callers must cast to
            // SqlConnection, OleDbConnection or SQLiteConnection according to the DbType they
            // passed in.
            get
            {
                if (databaseType == DbType.SqlServer)
                    return connection;
                else if (databaseType == DbType.Excel)
                    return oleConnection;
                else if (databaseType == DbType.Sqlite)
                    return sqliteConnection;
                else
                    return null;
            }
        }

        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="ConnString"></param>
        /// <param name="DatabaseType"></param>
        public DatabaseAdapter(string ConnString, DbType DatabaseType)
        {
            ConnectionString = ConnString;
            databaseType = DatabaseType;

            // Only the connection matching the type is created and the other two stay null; for a
            // type without a branch all three stay null, and each instance method then falls
            // through every branch and does nothing.
            if(databaseType == DbType.SqlServer)
                connection = new SqlConnection(ConnString);
            else if(databaseType == DbType.Excel)
                oleConnection = new OleDbConnection(ConnString);
            else if(databaseType == DbType.Sqlite)
                sqliteConnection = new SQLiteConnection(ConnString);
        }

        /// <summary>
        /// 设置 数据库链接字符串
        /// </summary>
        /// <param name="newConnectionString"></param>
        public void SetConnectionString(string newConnectionString)
        {
            // The old connection is disposed before a new one replaces it, which closes it and
            // rolls back a pending transaction.
            ConnectionString = newConnectionString;
            // The replacement connection starts closed, so Open must be called again before
            // running any command.
            if (databaseType == DbType.SqlServer)
            {
                connection.Dispose();
                connection = new SqlConnection(ConnectionString);
            }
            else if (databaseType == DbType.Excel)
            {
                oleConnection.Dispose();
                oleConnection = new OleDbConnection(ConnectionString);
            }
            else if (databaseType == DbType.Sqlite)
            {
                sqliteConnection.Dispose();
                sqliteConnection = new SQLiteConnection(ConnectionString);
            }
        }
        /// <summary>   
        /// 打开数据库连接   
        /// </summary> 
        public void Open()
        {
            // Opens only when the state is not already Open, so calling Open twice in a row is a
            // no-op rather than an exception.
            if(databaseType == DbType.SqlServer)
            {
                if(connection.State != ConnectionState.Open)
                {
                    connection.Open();
                }
            }
            else if(databaseType == DbType.Excel)
            {
                if(oleConnection.State != ConnectionState.Open)
                {
                    oleConnection.Open();
                }
            }
            else if (databaseType == DbType.Sqlite)
            {
                if(sqliteConnection.State != ConnectionState.Open)
                {
                    sqliteConnection.Open();
                }
            }
        }//以 数据库名 打开链接
        public void Open(string databaseName)
        {
            if (databaseType == DbType.SqlServer)
            {
                if (connection.State != ConnectionState.Open)
                {
                    connection.Open();
                }
            }
            else if (databaseType == DbType.Excel)
            {
                if (oleConnection.State != ConnectionState.Open)
                {
                    oleConnection.Open();
                }
            }
            else if (databaseType == DbType.Sqlite)
            {
                if (sqliteConnection.State != ConnectionState.Open)
                {
                    sqliteConnection.Open();
                }
            }

            // Wraps the name in double quotes and doubles any quote inside it, so my"db is sent as
            // USE "my""db"; null becomes an empty name. It runs through ExecuteNonQuery, so it
            // joins a transaction already begun for SqlServer or Excel.
            ExecuteNonQuery(string.Format("USE \"{0}\"", (databaseName ?? "").Replace("\"", "\"\"")));
        }   

        /// <summary>
        /// 关闭数据库连接
        /// </summary>
        public void Close()
        {
            // Closing rolls back a pending transaction at the provider level; the transaction
            // fields still hold the old object afterwards.
            if (databaseType == DbType.SqlServer)
                connection.Close();
            else if (databaseType == DbType.Excel)
                oleConnection.Close();
            else if (databaseType == DbType.Sqlite)
                sqliteConnection.Close();
        }//数据库 关断

        /// <summary>
        /// 开始数据库事务
        /// </summary>
        public void BeginTransaction()
        {
            // The connection must already be open, since ADO.NET providers throw when beginning a
            // transaction on a closed connection; the stored transaction is then picked up by
            // every later command.
            if (databaseType == DbType.SqlServer)
                transaction = connection.BeginTransaction();
            else if (databaseType == DbType.Excel)
                oleTransaction = oleConnection.BeginTransaction();
            else if (databaseType == DbType.Sqlite)
                sqliteTransaction = sqliteConnection.BeginTransaction();
        }

        /// <summary>
        /// 提交事务
        /// </summary>
        public void CommitTransaction()
        {
            // Precondition: BeginTransaction must have run for the same DbType, because this calls
            // Commit on the stored transaction field directly.
            if (databaseType == DbType.SqlServer)
                transaction.Commit();
            else if (databaseType == DbType.Excel)
                oleTransaction.Commit();
            else if (databaseType == DbType.Sqlite)
                sqliteTransaction.Commit();
        }


        /// <summary>
        /// 回滚事务
        /// </summary>
        public void RollbackTransaction()
        {
            // Same precondition as CommitTransaction: the stored transaction for the live type is
            // rolled back.
            if (databaseType == DbType.SqlServer)
                transaction.Rollback();
            else if (databaseType == DbType.Excel)
                oleTransaction.Rollback();
            else if (databaseType == DbType.Sqlite)
                sqliteTransaction.Rollback();
        }


        /// <summary>   
        /// 创建一个dataset（不同数据库之间详略存在一定差异）
        /// </summary>   
        /// <param name="CommandText">传入的sql语句</param>   
        /// <returns></returns>
        public DataSet GetDataSet(string CommandText)
        {
            // A single DataSet is filled with one table per result set the command returns; for a
            // type without a branch it comes back empty.
            DataSet ds = new DataSet();

            if (databaseType == DbType.SqlServer)
            {
                SqlCommand cmd = connection.CreateCommand();
                // SqlClient rejects a command on a connection with a pending transaction unless
                // the command carries that transaction, so it is assigned even when it is null.
                cmd.Transaction = transaction;
                cmd.CommandText = CommandText;
                SqlDataAdapter sqlDa = new SqlDataAdapter();
                sqlDa.SelectCommand = cmd;
                // DataAdapter.Fill opens a closed connection itself and closes it again
                // afterwards, so this works without Open but leaves the connection in its prior
                // state.
                sqlDa.Fill(ds);
            }
            else if(databaseType == DbType.Excel)
            {
                OleDbCommand cmd = oleConnection.CreateCommand();
                cmd.Transaction = oleTransaction;
                cmd.CommandText = CommandText;

                OleDbDataAdapter oleDb = new OleDbDataAdapter();
                oleDb.SelectCommand = cmd;
                oleDb.Fill(ds);
            }
            else if(databaseType == DbType.Sqlite)
            {
                // The SQLite branch assigns no transaction to the command, unlike the other two
                // providers.
                SQLiteCommand cmd = sqliteConnection.CreateCommand();
                cmd.CommandText = CommandText;

                SQLiteDataAdapter sqlite = new SQLiteDataAdapter();
                sqlite.SelectCommand = cmd;
                sqlite.Fill(ds);
            }

            return ds;
        }

        /// <summary>
        /// 执行SQL简单语句
        /// </summary>
        /// <param name="CommandText">输入SQL语句</param>
        /// <returns>返回第一行第一列</returns>
        public string ExecuteScalar(string CommandText)
        {
            // Stays null when the type has no branch, which makes the method return null.
            object rs = null;

            if (databaseType == DbType.SqlServer)
            {
                SqlCommand cmd = connection.CreateCommand();
                cmd.Transaction = transaction;
                cmd.CommandText = CommandText;
                rs = cmd.ExecuteScalar();
            }
            else if (databaseType == DbType.Excel)
            {
                OleDbCommand cmd = oleConnection.CreateCommand();
                cmd.Transaction = oleTransaction;
                cmd.CommandText = CommandText;

                rs = cmd.ExecuteScalar();
            }
            else if (databaseType == DbType.Sqlite)
            {
                SQLiteCommand cmd = sqliteConnection.CreateCommand();
                cmd.CommandText = CommandText;

                rs = cmd.ExecuteScalar();
            }


            // Gives the first column of the first row as text, for example "3" for SELECT COUNT(*)
            // over three rows; no rows yields null, and a database NULL yields an empty string
            // because DBNull.ToString returns "".
            if (rs != null)
                return rs.ToString();
            else
                return null;
        }


        /// <summary>
        /// 执行T-SQL语句，并返回受影响行数
        /// </summary>
        /// <param name="CommandText">增删该SQL语句</param>
        /// <returns>受影响语句的行数</returns>
        public int ExecuteNonQuery(string CommandText)
        {
            // Stays 0 when the type has no branch, so 0 can mean either nothing affected or
            // nothing run.
            int iRs = 0;

            if (databaseType == DbType.SqlServer)
            {
                SqlCommand cmd = connection.CreateCommand();
                cmd.Transaction = transaction;
                cmd.CommandText = CommandText;
                // For statements other than INSERT, UPDATE or DELETE the providers report -1
                // rather than a row count.
                iRs = cmd.ExecuteNonQuery();
            }
            else if (databaseType == DbType.Excel)
            {
                OleDbCommand cmd = oleConnection.CreateCommand();
                cmd.Transaction = oleTransaction;
                cmd.CommandText = CommandText;
                iRs = cmd.ExecuteNonQuery();
            }
            else if (databaseType == DbType.Sqlite)
            {
                SQLiteCommand cmd = sqliteConnection.CreateCommand();
                cmd.CommandText = CommandText;
                iRs = cmd.ExecuteNonQuery();
            }

            return iRs;
            
        }

        /// <summary>
        /// 执行SQL语句，并返回true或者false （Select表达的NULL-语句返回false， 否则返回True）
        /// </summary>
        /// <param name="CommandText">一条完整SQL语句</param>
        /// <returns>true or false</returns>
        public bool HasRows(string CommandText)
        {
            // Only checks whether the first result has any row; no row is read, and the using
            // block closes the reader before returning so the connection is free for the next
            // command.
            bool bRs = false;

            if (databaseType == DbType.SqlServer)
            {
                SqlCommand cmd = connection.CreateCommand();
                cmd.Transaction = transaction;
                cmd.CommandText = CommandText;
                using (SqlDataReader reader = cmd.ExecuteReader())
                    bRs = reader.HasRows;
            }
            else if (databaseType == DbType.Excel)
            {
                OleDbCommand cmd = oleConnection.CreateCommand();
                cmd.Transaction = oleTransaction;
                cmd.CommandText = CommandText;
                using (OleDbDataReader reader = cmd.ExecuteReader())
                    bRs = reader.HasRows;
            }
            else if (databaseType == DbType.Sqlite)
            {
                SQLiteCommand cmd = sqliteConnection.CreateCommand();
                cmd.CommandText = CommandText;
                using (SQLiteDataReader reader = cmd.ExecuteReader())
                    bRs = reader.HasRows;
            }

            return bRs;
        }
        /// <summary>
        /// 获取数据库服务器gao连接字符串
        /// </summary>
        /// <param name="Type"></param>
        /// <param name="Server"></param>
        /// <param name="Port"></param>
        /// <param name="Uid"></param>
        /// <param name="Pwd"></param>
        /// <param name="Database"></param>
        /// <param name="Charset"></param>
        /// <returns></returns>
        public static string GetDbServerConnString(DbType Type, string Server, string Port, string Uid, string Pwd, string Database, string Charset)
        {
            // Builds a SQL Server string using the "server,port" form, or a MySQL string that adds
            // a charset; any other type returns "". For example Server "db1", Port "1433", Uid
            // "sa", Pwd "p", Database "notes" gives server=db1,1433;uid=sa;pwd=p;database=notes.
            string connString = "";

            if(Type == DbType.SqlServer)
            {
                connString = string.Format("server={0},{1};uid={2};pwd={3};database={4}", Server, Port, Uid, Pwd, Database);
            }
            else if(Type == DbType.Mysql)
            {
                connString = string.Format("Data Source={0};Port={1};Database='{2}';User ID={3};Password={4};charset={5};", Server, Port, Database, Uid, Pwd, Charset);
            }
            
            return connString;
        }

        /// <summary>
        /// 获取数据库服务器连接字符串
        /// </summary>
        /// <param name="Type"></param>
        /// <param name="Server"></param>
        /// <param name="Port"></param>
        /// <param name="Uid"></param>
        /// <param name="Pwd"></param>
        /// <param name="Charset"></param>
        /// <returns></returns>
        public static string GetDbServerConnString(DbType Type, string Server, string Port, string Uid, string Pwd, string Charset)
        {
            // Same as the overload above but with no database name, so the server's default
            // database is used after login; Charset is used only for Mysql.
            string connString = "";

            if (Type == DbType.SqlServer)
            {
                connString = string.Format("server={0},{1};uid={2};pwd={3}", Server, Port, Uid, Pwd);
            }
            else if (Type == DbType.Mysql)
            {
                connString = string.Format("Data Source={0};Port={1};User ID={2};Password={3};charset={4};", Server, Port, Uid, Pwd, Charset);
            }

            return connString ;
        }

        public static string GetExcelConnString(string xlsFile)
        {
            // HDR=Yes treats the first sheet row as column names, and IMEX=1 reads mixed-type
            // columns as text; xlsFile is inserted unquoted.
            return string.Format("Provider=Microsoft.ACE.OLEDB.12.0;Data Source={0};Extended Properties='Excel 12.0;HDR=Yes;IMEX=1;'", xlsFile);
        }

        public static string GetSqliteConnString(string path, string password)
        {            
            // The password part is appended only when the argument is non-empty, after a space;
            // for path notes.db and no password the string ends at Max Pool Size=10;.
            return @"data source="+path+";Initial Catalog=sqlite;Integrated Security=True;Max Pool Size=10;" + (String.IsNullOrEmpty(password) ? "" : " Password=" + password);
        }

    }
}
