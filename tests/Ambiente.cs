using System;
using System.Data.SqlServerCe;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Serialization;
using ActualizacoesClientFENLARIA;
using Client;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace ActualizacoesClient.Tests
{
    // What the tests share: a machine of their own, the programs of the build, and a user's hands
    // on dialogs, the client's port and the updates server.
    static class Ambiente
    {
#if DEBUG
        const string Configuracao = "Debug";
#else
        const string Configuracao = "Release";
#endif
        public static readonly string Raiz = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../.."));
        public static readonly string Programas = Path.Combine(Raiz, "bin", Configuracao);

        public static int PortaLivre()
        {
            TcpListener l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int porta = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return porta;
        }

        public static string PastaNova()
        {
            return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "actualizacoes-" + Guid.NewGuid().ToString("N"))).FullName;
        }

        // A new machine: its own HOME, with MainMod pointed at its folders and every setting at
        // its default.
        public static string NovaMaquina()
        {
            string home = PastaNova();
            MainMod.PathLocalFiles = Path.Combine(home, ".local/share/JALRIDOR/Actualizacoes");
            MainMod.PathLocalFilesTemp = Path.Combine(MainMod.PathLocalFiles, "Temp");
            MainMod.PathLogFile = Path.Combine(home, "ActualizacoesClientFENLARIA.log");
            MainMod.connLocal = MainMod.get_connLocal();
            MainMod.port = 4443;
            MainMod.portlocal = PortaLivre();
            MainMod.timeout = 60;
            MainMod.ipaddress = MainMod.uid = MainMod.pwd = MainMod.domain = MainMod.pathlog = "";
            MainMod.domain_share = MainMod.uid_share = MainMod.pwd_share = "";
            MainMod.activalog = true;
            MainMod.lingua = "PT";
            return home;
        }

        // Fills the configuration dialog's fields as a user does.
        public static void Preenche(Form f, string ip, int porta, int portaLocal)
        {
            f.Controls["txtIPAddress"].Text = ip;
            ((NumericUpDown)f.Controls["numPort"]).Value = porta;
            ((NumericUpDown)f.Controls["numPortLocal"]).Value = portaLocal;
        }

        // A user's click on a grid's column header.
        public static void Cabecalho(DataGridView grid, string coluna)
        {
            typeof(DataGridView).GetMethod("OnColumnHeaderMouseClick", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(grid, new object[] { new DataGridViewCellMouseEventArgs(grid.Columns[coluna].Index, -1, 5, 5, new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0)) });
        }

        public static void Carrega(Form f, string botao)
        {
            ((Button)f.Controls[botao]).PerformClick();
        }

        // Saves the settings through the configuration dialog.
        public static void Configura(string ip, int porta, int portaLocal)
        {
            MainMod.ActualizaDB();
            using (formConfigura d = new formConfigura())
            {
                d.Show();
                Preenche(d, ip, porta, portaLocal);
                Carrega(d, "butGravar");
            }
        }

        // Runs acao on the first shown form that fits, once it is there. The timer ticks inside
        // the loop of a modal dialog too.
        public static System.Windows.Forms.Timer QuandoAbrir(Func<Form, bool> qual, Action<Form> acao)
        {
            System.Windows.Forms.Timer t = new System.Windows.Forms.Timer();
            t.Interval = 100;
            t.Tick += delegate
            {
                Form f = Application.OpenForms.Cast<Form>().FirstOrDefault(x => x.Visible && qual(x));
                if (f == null) return;
                t.Stop();
                t.Dispose();
                acao(f);
            };
            t.Start();
            return t;
        }

        // Answers an Efun.AlertB dialog with the button of that caption; returns its message.
        public static Func<string> Responde(string botao)
        {
            string mensagem = null;
            QuandoAbrir(f => f.GetType() == typeof(Form), f =>
            {
                mensagem = f.Controls.OfType<Label>().First().Text;
                f.Controls.OfType<Button>().First(b => b.Text == botao).PerformClick();
            });
            return () => mensagem;
        }

        public static void Espera(Func<bool> condicao, string oQue, int segundos = 30)
        {
            DateTime fim = DateTime.Now.AddSeconds(segundos);
            while (!condicao())
            {
                if (DateTime.Now > fim) throw new TimeoutException(oQue);
                Application.DoEvents();
                Thread.Sleep(100);
            }
        }

        // A count, or another number, from the local database; @valor takes valor.
        public static int Conta(string sql, string valor = null)
        {
            using (SqlCeConnection conn = new SqlCeConnection(MainMod.connLocal))
            {
                conn.Open();
                SqlCeCommand cmd = new SqlCeCommand(sql, conn);
                cmd.Parameters.AddWithValue("@valor", valor);
                return Convert.ToInt32(cmd.ExecuteScalar());
            }
        }

        public static int Instalacoes(string ficheiro)
        {
            return Conta("Select count(*) from suporte where filename=@valor", ficheiro);
        }

        // An install of name at that moment, recorded the way the client records one.
        public static void Instalacao(string name, DateTime quando, string maquina)
        {
            string ficheiro = Path.Combine(PastaNova(), name);
            File.WriteAllText(ficheiro, "");
            File.SetLastWriteTime(ficheiro, quando);
            MainMod.UpdateSuporteDB(ficheiro, maquina);
        }

        public static bool Escuta(int porta)
        {
            try
            {
                using (new TcpClient("127.0.0.1", porta)) return true;
            }
            catch (SocketException)
            {
                return false;
            }
        }

        // A program on the machine sends a command to the client's port and reads the answer, if
        // one is asked for.
        public static FicheiroInformacao Comando(int porta, string comando, bool resposta = true)
        {
            using (TcpClient c = new TcpClient("127.0.0.1", porta))
            {
                byte[] b = Encoding.Default.GetBytes(comando);
                c.GetStream().Write(b, 0, b.Length);
                if (!resposta) return null;
                c.ReceiveTimeout = 30000;
                string xml = "";
                byte[] buffer = new byte[8192];
                while (!xml.Contains("</FicheiroInformacao>"))
                {
                    int n = c.GetStream().Read(buffer, 0, buffer.Length);
                    if (n == 0) break;
                    xml += Encoding.UTF8.GetString(buffer, 0, n);
                }
                xml = xml.TrimStart('\uFEFF');
                return (FicheiroInformacao)new XmlSerializer(typeof(FicheiroInformacao)).Deserialize(new StringReader(xml));
            }
        }

        // Starts a program of the build with mono, from the build folder, on the machine of home.
        public static Process Inicia(string programa, string argumentos, string home, bool saida = false)
        {
            ProcessStartInfo i = new ProcessStartInfo("mono", string.Format("\"{0}\" {1}", Path.Combine(Programas, programa), argumentos));
            i.WorkingDirectory = Programas;
            i.UseShellExecute = false;
            i.RedirectStandardOutput = saida;
            i.EnvironmentVariables["HOME"] = home;
            i.EnvironmentVariables.Remove("XDG_DATA_HOME");
            i.EnvironmentVariables["MONO_IOMAP"] = "all";
            i.EnvironmentVariables["PATH"] = Path.Combine(Raiz, "stubs") + ":" + i.EnvironmentVariables["PATH"];
            return Process.Start(i);
        }

        public static void Termina(Process p)
        {
            try
            {
                if (!p.HasExited) p.Kill();
                p.WaitForExit(5000);
            }
            catch (InvalidOperationException)
            {
            }
        }
    }

    // The updates server's stand-in serving a folder of its own, with the share laid over that
    // folder where the client's UNC paths resolve here.
    public class Servidor : IDisposable
    {
        public readonly string Pasta = Ambiente.PastaNova();
        public readonly int Porta = Ambiente.PortaLivre();
        private readonly Process processo;

        public Servidor()
        {
            File.Copy(Path.Combine(Ambiente.Programas, "Copia.exe"), Path.Combine(Pasta, "wsuporte.exe"));
            File.Copy(Path.Combine(Ambiente.Programas, "Copia.exe"), Path.Combine(Pasta, "getter.exe"));
            // An installer that ends at once without fetching: given a command line for Copia.exe,
            // the server's stand-in stops at the folder it can't find.
            File.Copy(Path.Combine(Ambiente.Programas, "UpdatesServer.exe"), Path.Combine(Pasta, "instalador.exe"));
            File.WriteAllText(Path.Combine(Pasta, "x.txt"), "conteudo");
            foreach (string partilha in new[] { "/127.0.0.1/JALRIDOR_ActualizacoesServer", "/JALRIDOR_ActualizacoesServer" })
            {
                Directory.CreateDirectory(Path.GetDirectoryName(partilha));
                Process.Start("ln", string.Format("-sfn \"{0}\" {1}", Pasta, partilha)).WaitForExit();
            }
            processo = Ambiente.Inicia("UpdatesServer.exe", string.Format("\"{0}\" {1}", Pasta, Porta), Pasta, true);
            Ambiente.Espera(() => Ambiente.Escuta(Porta), "updates server");
        }

        public void Dispose()
        {
            Ambiente.Termina(processo);
        }
    }

    // The Debug client running as its own process, set up to use the server.
    public class Cliente : IDisposable
    {
        public readonly Servidor Servidor = new Servidor();
        public readonly string Home = Ambiente.NovaMaquina();
        public readonly int Porta = MainMod.portlocal;
        public readonly string Dados = MainMod.PathLocalFiles;
        public Process Processo;

        public Cliente()
        {
            Ambiente.Configura("127.0.0.1", Servidor.Porta, Porta);
            Processo = Ambiente.Inicia("ActualizacoesClientFENLARIA.exe", "", Home);
            Ambiente.Espera(() => Ambiente.Escuta(Porta), "client's service");
        }

        // Points MainMod at this client's database.
        public void Usa()
        {
            MainMod.PathLocalFiles = Dados;
            MainMod.connLocal = MainMod.get_connLocal();
        }

        // Ends every client of this machine, the one the launcher started again too (Mono names
        // that one after mono-sgen), found by its HOME.
        public void Dispose()
        {
            foreach (string pid in Directory.GetDirectories("/proc").Select(Path.GetFileName).Where(d => d.All(char.IsDigit)))
            {
                try
                {
                    if (File.ReadAllText("/proc/" + pid + "/environ").Contains("HOME=" + Home + "\0")) Ambiente.Termina(Process.GetProcessById(int.Parse(pid)));
                }
                catch (Exception)
                {
                }
            }
            Ambiente.Termina(Processo);
            Servidor.Dispose();
        }
    }
}
