using System;
using System.IO;
using Xunit;

namespace NoteBoardLibrary.Tests
{
    /// <summary>
    /// DatabaseAdapter on a SQLite file of the test's own.
    /// </summary>
    public class AdapterTests
    {
        [Fact]
        public void SqliteQueriesAndTransactions()
        {
            string path = Path.Combine(Path.GetTempPath(), "adapter-" + Guid.NewGuid().ToString("N") + ".db");
            var db = new DatabaseAdapter(DatabaseAdapter.GetSqliteConnString(path, ""), DbType.Sqlite);
            Assert.False(db.IsConnected);
            db.Open();
            Assert.True(db.IsConnected);

            db.ExecuteNonQuery("CREATE TABLE `T` (`Id` INTEGER, `Name` TEXT)");
            Assert.Equal(2, db.ExecuteNonQuery("INSERT INTO `T` VALUES (1, 'a'), (2, 'b')"));
            Assert.False(db.HasRows("SELECT * FROM `T` WHERE `Id` = 3"));

            db.BeginTransaction();
            db.ExecuteNonQuery("INSERT INTO `T` VALUES (3, 'c')");
            db.CommitTransaction();
            db.BeginTransaction();
            db.ExecuteNonQuery("INSERT INTO `T` VALUES (4, 'd')");
            db.RollbackTransaction();

            Assert.True(db.HasRows("SELECT * FROM `T` WHERE `Id` = 3"));
            Assert.Equal("3", db.ExecuteScalar("SELECT COUNT(1) FROM `T`"));
            Assert.Null(db.ExecuteScalar("SELECT `Name` FROM `T` WHERE `Id` = 4"));
            var table = db.GetDataSet("SELECT `Name` FROM `T` ORDER BY `Id`").Tables[0];
            Assert.Equal(new[] { "a", "b", "c" }, new[] { table.Rows[0][0], table.Rows[1][0], table.Rows[2][0] });
            db.Close();
            Assert.False(db.IsConnected);
            File.Delete(path);
        }

        [Fact]
        public void ConnectionStringBuilders()
        {
            Assert.Equal("server=db1,1433;uid=sa;pwd=pw;database=notes",
                DatabaseAdapter.GetDbServerConnString(DbType.SqlServer, "db1", "1433", "sa", "pw", "notes", "utf8"));
            Assert.Equal("Data Source=db1;Port=3306;Database='notes';User ID=u;Password=pw;charset=utf8;",
                DatabaseAdapter.GetDbServerConnString(DbType.Mysql, "db1", "3306", "u", "pw", "notes", "utf8"));
            Assert.Equal("server=db1,1433;uid=sa;pwd=pw",
                DatabaseAdapter.GetDbServerConnString(DbType.SqlServer, "db1", "1433", "sa", "pw", "utf8"));
            Assert.Equal("Data Source=db1;Port=3306;User ID=u;Password=pw;charset=utf8;",
                DatabaseAdapter.GetDbServerConnString(DbType.Mysql, "db1", "3306", "u", "pw", "utf8"));
            Assert.Equal("", DatabaseAdapter.GetDbServerConnString(DbType.Sqlite, "db1", "1", "u", "pw", "utf8"));
            Assert.Contains("Data Source=book.xlsx;", DatabaseAdapter.GetExcelConnString("book.xlsx"));
            Assert.EndsWith("Max Pool Size=10; Password=secret", DatabaseAdapter.GetSqliteConnString("a.db", "secret"));
            Assert.StartsWith("data source=a.db;", DatabaseAdapter.GetSqliteConnString("a.db", null));
        }
    }
}
