using CommonDP;
using System;
using System.Collections;
using System.Data;
using System.Data.Odbc;
using System.Reflection;
using Xunit;

// The connection, command and transaction are static and shared, so no two tests run at once.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CommonDP.Tests
{
    /// <summary>
    /// Runs against the MariaDB schema LIB1 that test.sh creates; each test starts from table
    /// LIB1.T holding rows 1 A, 2 B and 3 C.
    /// </summary>
    public class clsOLEDBTests
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so this setup resets LIB1.T before each one.
        /// </summary>
        public clsOLEDBTests()
        {
            string[] sSetup =
            {
                "DROP TABLE IF EXISTS LIB1.T",
                "CREATE TABLE LIB1.T (ID INT, NAME VARCHAR(20))",
                "INSERT INTO LIB1.T VALUES (1, 'A'), (2, 'B'), (3, 'C')",
                "CREATE OR REPLACE PROCEDURE LIB1.PGETT(IN p INT) SELECT ID FROM LIB1.T WHERE ID >= p ORDER BY ID",
                "CREATE OR REPLACE PROCEDURE LIB1.PADD() INSERT INTO LIB1.T VALUES (9, 'PADD') RETURNING ID",
            };
            foreach (string sSql in sSetup)
            {
                // ExecuteNonQuery returns -1 on failure, so a setup statement that fails stops the
                // test here.
                Assert.NotEqual(-1, clsOLEDB.ExecuteNonQuery(sSql));
            }
        }

        private static ArrayList Params(params object[] oValues)
        {
            ArrayList arr = new ArrayList();
            foreach (object oValue in oValues)
            {
                // The names are empty; ODBC binds parameters by position to the '?' marks, in
                // order.
                arr.Add(new OdbcParameter("", oValue));
            }
            return arr;
        }

        private static int RowCount()
        {
            // COUNT(*) may come back as a wider integer type, so it is converted rather than cast.
            return Convert.ToInt32(clsOLEDB.DbExcute("SELECT COUNT(*) FROM LIB1.T").Rows[0][0]);
        }

        [Fact]
        public void DbConnection_OpensWithTheSettingsFile()
        {
            // Closing first makes DbConnection open it again, so the string checked is the one it
            // builds.
            clsOLEDB.Connection.Close();
            clsOLEDB.DbConnection();

            Assert.Equal(ConnectionState.Open, clsOLEDB.Connection.State);
            Assert.StartsWith("Driver=MariaDB Unicode; System=localhost;uid=commondp;", clsOLEDB.Connection.ConnectionString);
            Assert.DoesNotContain("DefaultLibraries", clsOLEDB.Connection.ConnectionString);
        }

        [Fact]
        public void DbConnectionwithLIB_AddsDefaultLibrariesWhenClosed()
        {
            clsOLEDB.Connection.Close();
            clsOLEDB.DbConnectionwithLIB();

            Assert.Equal(ConnectionState.Open, clsOLEDB.Connection.State);
            Assert.EndsWith(";DefaultLibraries=LIB1;", clsOLEDB.Connection.ConnectionString);
        }

        [Fact]
        public void DbExcute_ReturnsRows_WithAndWithoutParameters()
        {
            Assert.Equal(3, clsOLEDB.DbExcute("SELECT ID FROM LIB1.T").Rows.Count);

            DataTable dtResult = clsOLEDB.DbExcute("SELECT NAME FROM LIB1.T WHERE ID = ? OR ID = ? ORDER BY ID", Params(1, 3));
            // The placeholders bind 1 then 3, and ORDER BY ID puts A before C.
            Assert.Equal(new object[] { "A", "C" }, new[] { dtResult.Rows[0][0], dtResult.Rows[1][0] });
        }

        [Fact]
        public void ExecuteNonQuery_ReturnsRowCount_OrMinusOneOnFailure()
        {
            Assert.Equal(2, clsOLEDB.ExecuteNonQuery("UPDATE LIB1.T SET NAME = 'X' WHERE ID < 3"));
            Assert.Equal(1, clsOLEDB.ExecuteNonQuery("DELETE FROM LIB1.T WHERE ID = ?", Params(3)));
            Assert.Equal(-1, clsOLEDB.ExecuteNonQuery("DELETE FROM LIB1.NOSUCHTABLE"));
        }

        [Fact]
        public void DbExcute2_CallsStoredProcedureWithParameters()
        {
            DataTable dtResult = clsOLEDB.DbExcute2("{CALL LIB1.PGETT(?)}", Params(2));

            Assert.Equal(new object[] { 2, 3 }, new[] { dtResult.Rows[0][0], dtResult.Rows[1][0] });
        }

        [Fact]
        public void LIBCalls_RunThroughTheLIBConnection()
        {
            // With the connection closed, the LIB calls must open it themselves, with
            // DefaultLibraries.
            clsOLEDB.Connection.Close();

            Assert.Equal(1, clsOLEDB.ExecuteNonQueryLIB("INSERT INTO LIB1.T VALUES (?, ?)", Params(4, "D")));
            Assert.Equal("D", clsOLEDB.DbExcuteLIB("SELECT NAME FROM LIB1.T WHERE ID = ?", Params(4)).Rows[0][0]);
            Assert.Contains("DefaultLibraries=LIB1", clsOLEDB.Connection.ConnectionString);

            // A connection left open by DbExcute, without libraries, is reopened with them.
            clsOLEDB.Connection.Close();
            clsOLEDB.DbExcute("SELECT 1");
            clsOLEDB.DbExcuteLIB("SELECT 1", new ArrayList());
            Assert.Contains("DefaultLibraries=LIB1", clsOLEDB.Connection.ConnectionString);
        }

        [Fact]
        public void Transaction_CommitKeeps_RollBackUndoes()
        {
            clsOLEDB.BeginTransaction();
            clsOLEDB.ExecuteNonQuery("INSERT INTO LIB1.T VALUES (4, 'D')");
            clsOLEDB.Commit();
            // Three starting rows plus the committed insert make four.
            Assert.Equal(4, RowCount());

            clsOLEDB.BeginTransaction();
            clsOLEDB.ExecuteNonQuery("DELETE FROM LIB1.T");
            clsOLEDB.RollBack();
            // The rolled-back DELETE leaves all four rows.
            Assert.Equal(4, RowCount());
        }

        [Fact]
        public void DbExcuteNonCL_RunsTheProgram()
        {
            clsOLEDB.DbExcuteNonCL("LIB1.PADD");

            Assert.Equal(4, RowCount());

            clsOLEDB.BeginTransaction();
            clsOLEDB.DbExcuteNonCL("LIB1.PADD");
            clsOLEDB.RollBack();
            // The run inside the rolled-back transaction adds no row, so the count stays at four.
            Assert.Equal(4, RowCount());
        }

        [Fact]
        public void DbExcuteCL_ReturnsTheProgramsRows_AndRunsItOnce()
        {
            DataTable dtResult = clsOLEDB.DbExcuteCL("LIB1.PADD");

            // PADD returns the ID 9 it inserted; three rows plus one makes four, so the program
            // ran exactly once.
            Assert.Equal(9, dtResult.Rows[0][0]);
            Assert.Equal(4, RowCount());

            clsOLEDB.BeginTransaction();
            clsOLEDB.DbExcuteCL("LIB1.PADD");
            clsOLEDB.RollBack();
            Assert.Equal(4, RowCount());
        }

        [Fact]
        public void Transaction_BeforeAnyCommand_BeginsAndEnds()
        {
            // A null command stands for start-up, before any call has run.
            FieldInfo oCommand = typeof(clsOLEDB).GetField("mDbCommand", BindingFlags.NonPublic | BindingFlags.Static);
            oCommand.SetValue(null, null);
            clsOLEDB.BeginTransaction();
            clsOLEDB.ExecuteNonQuery("INSERT INTO LIB1.T VALUES (4, 'D')");
            clsOLEDB.RollBack();
            // Three rows means the insert joined the transaction and was undone with it.
            Assert.Equal(3, RowCount());

            // Commit or RollBack straight after BeginTransaction ends it; a transaction left open
            // would take the next insert with it when the connection closes.
            foreach (Action oEnd in new Action[] { clsOLEDB.Commit, clsOLEDB.RollBack })
            {
                // The field is reset on each pass, so every BeginTransaction here starts with no
                // command.
                oCommand.SetValue(null, null);
                clsOLEDB.BeginTransaction();
                oEnd();
                clsOLEDB.ExecuteNonQuery("INSERT INTO LIB1.T VALUES (4, 'D')");
                clsOLEDB.Connection.Close();
            }
            // Three rows plus one insert from each pass makes five; a pass that left its
            // transaction open would lose its insert and leave fewer.
            Assert.Equal(5, RowCount());
        }
    }
}
