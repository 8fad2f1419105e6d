using System;
using System.Data.SqlServerCe;
using System.IO;

namespace WinJalridorLib {
    /// <summary>
    /// Creates a SQL Server Compact database and its tables. A new table starts with the
    /// NumRegisto key that WinGrid's numregisto convention names, because CREATE TABLE needs a
    /// column.
    /// </summary>
    public class SQLCE {
        private SqlCeConnection conn;

        /// <summary>
        /// Creates the file when it is missing. An existing file is kept, unless
        /// drop_data_if_exists asks for it to be dropped and created anew.
        /// </summary>
        public static void CreateDatabase(string file, bool drop_data_if_exists) {
            if (File.Exists(file)) {
                if (!drop_data_if_exists) return;
                File.Delete(file);
            }
            new SqlCeEngine(string.Format("Data Source={0};", file)).CreateDatabase();
        }

        public void OpenConnection(string connectionString) {
            conn = new SqlCeConnection(connectionString);
            conn.Open();
        }

        public void CloseConnection() {
            conn.Close();
            conn.Dispose();
        }

        private bool Existe(string sql, string table, string field) {
            SqlCeCommand cmd = new SqlCeCommand(sql, conn);
            cmd.Parameters.AddWithValue("@table", table);
            if (field != null) cmd.Parameters.AddWithValue("@field", field);
            bool existe = Convert.ToInt32(cmd.ExecuteScalar()) > 0;
            cmd.Dispose();
            return existe;
        }

        private void Executa(string sql) {
            SqlCeCommand cmd = new SqlCeCommand(sql, conn);
            cmd.ExecuteNonQuery();
            cmd.Dispose();
        }

        /// <summary>
        /// Creates the table when it is missing. An existing table is kept, unless drop_if_exist
        /// asks for it to be dropped and created anew.
        /// </summary>
        public void CreateTable(string table, bool drop_if_exist) {
            if (Existe("Select count(*) from INFORMATION_SCHEMA.TABLES where TABLE_NAME=@table", table, null)) {
                if (!drop_if_exist) return;
                Executa(string.Format("Drop table [{0}]", table));
            }
            Executa(string.Format("Create table [{0}] (NumRegisto int IDENTITY(1,1) PRIMARY KEY)", table));
        }

        /// <summary>
        /// Adds the field; with only_if_missing, only when the table lacks it.
        /// </summary>
        public void AddField(string table, string field, string type, bool only_if_missing) {
            if (only_if_missing && Existe("Select count(*) from INFORMATION_SCHEMA.COLUMNS where TABLE_NAME=@table and COLUMN_NAME=@field", table, field)) return;
            Executa(string.Format("Alter table [{0}] add [{1}] {2}", table, field, type));
        }
    }
}
