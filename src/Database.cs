namespace Welririx.Billing {
    using System;
    using System.Configuration;
    using System.Data;
    using System.Data.Common;
    using System.IO;
    using System.Linq;
    using Mono.Data.Sqlite;

    /// <summary>
    /// The trade waste database: SQLite through Mono.Data.Sqlite, at the TradeWaste connection string
    /// of the configuration. A database that is missing is made from App_Data/schema.sql, then
    /// App_Data/sample.sql where that file is present.
    /// </summary>
    public static class Database {

        #region Local Variables

        private static string m_sConnectionString;

        #endregion

        /// <summary>
        /// The connection string; |DataDirectory| stands for the application's App_Data folder.
        /// </summary>
        public static string ConnectionString {
            get {
                if(m_sConnectionString == null) {
                    string sDataDirectory = AppDomain.CurrentDomain.GetData("DataDirectory") as string
                        ?? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "App_Data");
                    m_sConnectionString = ConfigurationManager.ConnectionStrings["TradeWaste"].ConnectionString
                        .Replace("|DataDirectory|", sDataDirectory + Path.DirectorySeparatorChar);
                }
                return m_sConnectionString;
            }
            set { m_sConnectionString = value; }
        }

        /// <summary>
        /// Opens the database, making it first when it is missing.
        /// </summary>
        public static SqliteConnection Open() {
            string sFile = Convert.ToString(new DbConnectionStringBuilder { ConnectionString = ConnectionString }["Data Source"]);
            bool bCreate = !File.Exists(sFile);
            SqliteConnection objConnection = new SqliteConnection(ConnectionString);
            objConnection.Open();
            if(bCreate) {
                foreach(string sScript in new[] { "schema.sql", "sample.sql" }) {
                    string sPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "App_Data", sScript);
                    if(File.Exists(sPath)) {
                        Execute(objConnection, null, File.ReadAllText(sPath));
                    }
                }
            }
            return objConnection;
        }

        /// <summary>
        /// Runs a query with its values as parameters, given as name and value pairs.
        /// </summary>
        public static DataTable Query(string p_sSql, params object[] p_objParameters) {
            DataTable dtResult = new DataTable();
            using(SqliteConnection objConnection = Open())
            using(SqliteCommand objCommand = Command(objConnection, null, p_sSql, p_objParameters))
            using(IDataReader objReader = objCommand.ExecuteReader()) {
                for(int i = 0; i < objReader.FieldCount; i++) {
                    dtResult.Columns.Add(objReader.GetName(i), typeof(object));
                }
                while(objReader.Read()) {
                    object[] objValues = new object[objReader.FieldCount];
                    objReader.GetValues(objValues);
                    dtResult.Rows.Add(objValues);
                }
            }
            return dtResult;
        }

        /// <summary>
        /// Runs a statement with its values as parameters.
        /// </summary>
        public static void Execute(SqliteConnection p_objConnection, SqliteTransaction p_objTransaction, string p_sSql, params object[] p_objParameters) {
            using(SqliteCommand objCommand = Command(p_objConnection, p_objTransaction, p_sSql, p_objParameters)) {
                objCommand.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Inserts a row of the named columns (the parameter names without their "@"); returns its key.
        /// </summary>
        public static int Insert(SqliteConnection p_objConnection, SqliteTransaction p_objTransaction, string p_sTable, params object[] p_objParameters) {
            string[] sColumns = Columns(p_objParameters);
            Execute(p_objConnection, p_objTransaction, "INSERT INTO " + p_sTable + " (" + string.Join(", ", sColumns)
                + ") VALUES (@" + string.Join(", @", sColumns) + ")", p_objParameters);
            using(SqliteCommand objCommand = Command(p_objConnection, p_objTransaction, "SELECT last_insert_rowid()", new object[0])) {
                return Convert.ToInt32(objCommand.ExecuteScalar());
            }
        }

        /// <summary>
        /// Updates the named columns (the parameter names without their "@") of the row with that key.
        /// </summary>
        public static void Update(SqliteConnection p_objConnection, SqliteTransaction p_objTransaction, string p_sTable, string p_sKeyColumn, int p_iKey, params object[] p_objParameters) {
            Execute(p_objConnection, p_objTransaction, "UPDATE " + p_sTable + " SET " + string.Join(", ", Columns(p_objParameters).Select(c => c + " = @" + c))
                + " WHERE " + p_sKeyColumn + " = @Key", p_objParameters.Concat(new object[] { "@Key", p_iKey }).ToArray());
        }

        private static string[] Columns(object[] p_objParameters) {
            return p_objParameters.Where((p, i) => i % 2 == 0).Select(p => ((string)p).Substring(1)).ToArray();
        }

        private static SqliteCommand Command(SqliteConnection p_objConnection, SqliteTransaction p_objTransaction, string p_sSql, object[] p_objParameters) {
            SqliteCommand objCommand = new SqliteCommand(p_sSql, p_objConnection, p_objTransaction);
            for(int i = 0; i + 1 < p_objParameters.Length; i += 2) {
                objCommand.Parameters.AddWithValue((string)p_objParameters[i], p_objParameters[i + 1] ?? DBNull.Value);
            }
            return objCommand;
        }
    }
}
