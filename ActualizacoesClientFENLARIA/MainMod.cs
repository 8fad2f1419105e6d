/*
 * Static module of shared client settings and helpers backed by a local SQL Server Compact
 * database under the user's local application data folder. ActualizaDB makes sure the folders,
 * database and the Configura and Suporte tables exist. LoadConfigura then copies the first
 * Configura row into the static fields that the rest of the program reads. If LoadConfigura runs
 * before the table exists, the failing query is caught and shown as an alert, and the defaults
 * below stay in place. WriteLog appends tab-separated lines to a log file. ExisteSuporte and
 * UpdateSuporteDB compare and record file timestamps per machine in Suporte.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.Data;
using System.Data.SqlServerCe;
using System.Drawing;
using WinJalridorLib;
using System.IO;

namespace ActualizacoesClientFENLARIA
{
    static class MainMod
    {

        /// <summary>
        /// Language choices as code:name pairs, each pair ended by a semicolon; lingua holds one of
        /// the codes and defaults to PT.
        /// </summary>
        internal static string Lista_Lingua = "PT:Portuguese;EN:English;";
        internal static string PathLocalFiles = System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData) + "\\JALRIDOR\\Actualizacoes";
        internal static string PathLocalFilesTemp = System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData) + "\\JALRIDOR\\Actualizacoes\\Temp";

        /// <summary>
        /// Log file used when pathlog is blank; it sits in the user's Personal folder rather than
        /// under PathLocalFiles.
        /// </summary>
        internal static string PathLogFile = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal) + "\\ActualizacoesClientFENLARIA.log";


        internal static string DatabaseName = "ActualizacoesCliCfg.sdf";
        internal static int port = 4443;
        internal static int portlocal = 4444;
        internal static int timeout = 60;
        /// <summary>
        /// Defaults that stay in force until LoadConfigura finds a Configura row; the two password
        /// fields receive decrypted text.
        /// </summary>
        internal static string ipaddress = "";
        internal static string uid = "";
        internal static string pwd = "";
        internal static string domain = "";
        internal static string pathlog = "";
        internal static bool activalog = true;

        internal static string domain_share = "";
        internal static string uid_share = "";
        internal static string pwd_share = "";

        internal static string lingua = "PT";

        #region WriteLOG
        /// <summary>
        /// Writes one line of the form timestamp, tab, message, tab, error, CRLF; a true resetfile
        /// truncates the file first, otherwise the line is appended. Nothing is written when
        /// activalog is false.
        /// </summary>
        internal static void WriteLog(string mensagem, string error, bool resetfile)
        {
            if (!activalog) return;

            FileStream fs;

            string path = "";
            if (pathlog.Trim() == "")
                path = PathLogFile;
            else
                path = pathlog + "\\ActualizacoesClientFENLARIA.log";


            if (resetfile)
                fs = new FileStream(path, FileMode.Create);
            else
                fs = new FileStream(path, FileMode.Append);

            string s = string.Format("{0}\t{1}\t{2}\r\n", DateTime.Now, mensagem, @error);
            // Encoding.Default is the system ANSI code page, so characters outside it are replaced
            // in the log.
            byte[] array = System.Text.Encoding.Default.GetBytes(s);

            fs.Write(array, 0, array.Length);
            fs.Close();
            fs.Dispose();
        }
        #endregion

        #region DRINT


        /// <summary>
        /// Returns 0 for anything whose ToString is not a plain integer, so "12" gives 12 while
        /// "12.5", "", DBNull and null all give 0; the null case falls into the catch as well.
        /// </summary>
        internal static int drint(object value)
        {
            int retorno = 0;
            try
            {
                retorno = int.Parse(value.ToString());
            }
            catch (Exception)
            {
                retorno = 0;
            }
            return retorno;
        }



        #endregion

        internal static void SetIcon(Form f)
        {
            Icon ic = Icon.FromHandle(ActualizacoesClientFENLARIA.Properties.Resources.unknown.GetHicon());
            f.Icon = ic;
        }


        internal static string get_connLocal()
        {
            return string.Format(@"Data Source={0}\{1};", PathLocalFiles, DatabaseName);
        }

        /// <summary>
        /// Computed once at type initialization; this works because PathLocalFiles and DatabaseName
        /// are declared above and their initializers run first.
        /// </summary>
        internal static string connLocal = get_connLocal();

        /// <summary>
        /// Only the first row returned is used. Any exception shows an alert and leaves fields
        /// assigned before the failure with their new values and the rest unchanged.
        /// </summary>
        internal static void LoadConfigura()
        {
            try
            {
                SqlCeConnection conn = new SqlCeConnection(get_connLocal());
                conn.Open();

                SqlCeCommand cmd = new SqlCeCommand("Select * from configura", conn);
                SqlCeDataReader dr = cmd.ExecuteReader();

                if (dr.Read())
                {
                    // Convert.ToInt32 throws on a DBNull column, which ends loading through the
                    // catch below.
                    port = Convert.ToInt32(dr["port"]);
                    portlocal = Convert.ToInt32(dr["portlocal"]);
                    ipaddress = dr["ipaddress"].ToString().Trim();
                    uid = dr["utilizador"].ToString().Trim();
                    pwd = dr["password"].ToString().Trim();
                    pwd = Efun.DecryptData(pwd, "actualiza");
                    domain = dr["dominio"].ToString().Trim();
                    timeout = Convert.ToInt32(dr["timeout"]);

                    domain_share = dr["dominioshare"].ToString().Trim();
                    uid_share = dr["utilizadorshare"].ToString().Trim();
                    pwd_share = dr["passwordshare"].ToString().Trim();
                    pwd_share = Efun.DecryptData(pwd_share, "actualiza");
                    // Going through drint means a null or non-numeric ActivaLog turns logging off
                    // instead of throwing.
                    activalog = (drint(dr["activalog"]) == 1);
                    pathlog = dr["pathlog"].ToString().Trim();

                    lingua = dr["language"].ToString();
                    // A blank Language column falls back to PT, the same default as the field.
                    if (lingua.Trim() == "") lingua = "PT";
                }

                dr.Close();
                dr.Dispose();
                cmd.Dispose();
                conn.Close();
                conn.Dispose();
            }
            catch (Exception ex)
            {
                Efun.AlertB(ex.Message, "LoadConfigura", "error", "OK");
            }
        }



        internal static void ActualizaDB()
        {
            try
            {
                // Folder creation errors are ignored here; CreateDirectory also creates any
                // missing parent folders.
                Directory.CreateDirectory(PathLocalFiles);
                Directory.CreateDirectory(PathLocalFilesTemp);
            }
            catch (Exception)
            { }


            // The database and its tables are created only when missing, and AddField adds only the
            // fields a table lacks, so every saved setting and Suporte record is kept.
            WinJalridorLib.SQLCE.CreateDatabase(PathLocalFiles + "\\" + DatabaseName, false);  // drop_data_if_exists

            // The connection is opened only after the database file exists, because the tables are
            // created through it.
            SQLCE mysql = new SQLCE();
            mysql.OpenConnection(get_connLocal());

            mysql.CreateTable("Configura", false);  //drop_if_exist
            mysql.AddField("Configura", "Port", "bigint null", true);
            mysql.AddField("Configura", "PortLocal", "bigint null", true);
            mysql.AddField("Configura", "Timeout", "bigint null", true);
            mysql.AddField("Configura", "IPAddress", "nchar(50) null", true);
            mysql.AddField("Configura", "Dominio", "nchar(50) null", true);
            mysql.AddField("Configura", "Utilizador", "nchar(50) null", true);
            mysql.AddField("Configura", "Password", "nchar(250) null", true);
            mysql.AddField("Configura", "DominioShare", "nchar(50) null", true);
            mysql.AddField("Configura", "UtilizadorShare", "nchar(50) null", true);
            mysql.AddField("Configura", "PasswordShare", "nchar(250) null", true);
            mysql.AddField("Configura", "PathLog", "nchar(250) null", true);
            mysql.AddField("Configura", "ActivaLog", "bigint null", true);
            mysql.AddField("Configura", "Language", "nchar(2) null", true);

            mysql.CreateTable("Suporte", false);  //drop_if_exist
            mysql.AddField("Suporte", "MachineName", "nchar(256) null", true);
            mysql.AddField("Suporte", "FileName", "nchar(256) null", true);
            mysql.AddField("Suporte", "Data", "nchar(10) null", true);
            mysql.AddField("Suporte", "Hora", "nchar(10) null", true);


            mysql.CloseConnection();
        }


        /// <summary>
        /// Tests whether a TCP listener can bind to the given local address and port: true if Start
        /// succeeds, false if it throws, for example when the port is already in use. The listener
        /// is stopped in both cases. The address is parsed before the try, so text that is not an
        /// IP address throws to the caller.
        /// </summary>
        public static bool TesteIPPort(string ipaddress, int port)
        {
            bool ret = false;
            System.Net.IPEndPoint ep;
            System.Net.Sockets.TcpListener tcpListener;

            ep = new System.Net.IPEndPoint(System.Net.IPAddress.Parse(ipaddress), port);

            tcpListener = new System.Net.Sockets.TcpListener(ep);
            try
            {
                tcpListener.Start();
                ret = true;
            }
            catch (Exception)
            {
                ret = false;
            }

            tcpListener.Stop();

            return ret;
        }


        //===================================

        internal static bool ExisteSuporte(string filename, string machinename,string  data,string  hora)
        {
            // Returns true when this file and machine have no Suporte record, or when the given
            // date and time are later than the newest recorded pair.
            bool retorno = false;

            SqlCeConnection conn = new SqlCeConnection(get_connLocal());
            conn.Open();

            // Rows are sorted newest first, so the single Read below reaches the latest record.
            string sqlx = @"Select data,hora from suporte where filename=@filename and machinename=@machinename order by data desc, hora desc";
            SqlCeCommand cmdx = new SqlCeCommand(sqlx, conn);

            cmdx.Parameters.Add("@machinename", machinename);
            cmdx.Parameters.Add("@filename", filename);

            SqlCeDataReader drx = cmdx.ExecuteReader();
            if (drx.Read())
            {
                string lastdata = drx["data"].ToString().Trim();
                string lasthora = drx["hora"].ToString().Trim();

                // The values are plain string comparisons, which follow time order only because
                // UpdateSuporteDB stores yyyy-MM-dd and HH:mm:ss text. For example, with equal
                // dates, "10:05:00" against a stored "09:59:59" compares greater, so the result is
                // true.
                int compdata = String.Compare(data.Trim(), lastdata);
                int complasthora = String.Compare(hora.Trim(), lasthora);

                if (compdata > 0) retorno = true;
                else if (compdata == 0 && complasthora > 0) retorno = true;
                else retorno = false;
            }
            else
            {
                retorno = true;
            }

            drx.Close();

            conn.Close();
            conn.Dispose();
            return retorno;
        }


        /// <summary>
        /// Adds a new row on every call and never updates an old one, so ExisteSuporte depends on
        /// its newest-first ordering.
        /// </summary>
        internal static void UpdateSuporteDB(string filename, string machinename)
        {
            FileInfo f = new FileInfo(filename);
            // Only the bare file name is stored, so ExisteSuporte must be given the name without
            // its directory to find a match.
            string namefile = Path.GetFileName(filename);

            // These formats must match the text that ExisteSuporte compares against.
            string data = f.LastWriteTime.ToString("yyyy-MM-dd");
            string hora = f.LastWriteTime.ToString("HH:mm:ss");

            SqlCeConnection conn = new SqlCeConnection(get_connLocal());
            conn.Open();

            string sqlx = @"Insert into suporte (machinename,filename,data,hora) values (@machinename,@filename,@data,@hora)";
            SqlCeCommand cmdx = new SqlCeCommand(sqlx, conn);

            cmdx.Parameters.Add("@machinename", machinename);
            cmdx.Parameters.Add("@filename", namefile);
            cmdx.Parameters.Add("@data", data);
            cmdx.Parameters.Add("@hora", hora);
            cmdx.ExecuteNonQuery();

            cmdx.Dispose();

            conn.Close();
            conn.Dispose();
        }



    }
}
