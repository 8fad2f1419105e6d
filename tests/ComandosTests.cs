/*
 * Drives the client's TCP commands from outside its process: each test sends a command line to the
 * client's port through Ambiente.Comando, then checks either the FicheiroInformacao fields of the
 * answer or the files, processes and install records that the command leaves. The client and its
 * server come from xUnit class fixtures, so each test class gets one Cliente shared by its tests.
 * GETFIA ends the client, so it sits in a class of its own. Install records are written with
 * Ambiente.Instalacao under a fresh Guid machine name, so one test's installs don't change another
 * test's answers. Copia.exe is also run alone against a Servidor fixture.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using ActualizacoesClientFENLARIA;
using Client;
using Xunit;

namespace ActualizacoesClient.Tests
{
    // The client's TCP commands, sent by a program on the machine to the Debug client running as
    // its own process, against the updates server's stand-in.
    public class ComandosTests : IClassFixture<Cliente>
    {
        /// <summary>
        /// Shared by every test of this class through the class fixture. Porta is the port that
        /// commands go to, and Servidor is the server the fetched files come from.
        /// </summary>
        private readonly Cliente cliente;

        public ComandosTests(Cliente cliente)
        {
            this.cliente = cliente;
            // Runs before each test, because xUnit builds a new instance of the test class for
            // every test while the fixture stays the same.
            cliente.Usa();
        }

        /// <summary>
        /// The Temp folder under the client's data folder, which GETFIS is given as the place the
        /// installer goes.
        /// </summary>
        private string Temp
        {
            get { return Path.Combine(cliente.Dados, "Temp"); }
        }

        [Fact]
        public void Getfil_fetches_the_program_into_appdir_and_runs_it_there_with_the_command_line()
        {
            // A fresh folder, so getter.exe and x.txt can only be found there if this command put
            // them there.
            string appdir = Ambiente.PastaNova();
            // The command names the program, the folder to put it in and run it from, and its
            // command line. The command line's asterisk-separated fields are the file to fetch,
            // the folder it goes to, the server's address and the server's port. appdir fills both
            // folder places, so the fetched x.txt lands next to getter.exe. The answer isn't used:
            // the test waits on the effect instead.
            Ambiente.Comando(cliente.Porta, string.Format("GETFIL:getter.exe;{0};x.txt*{0}*127.0.0.1*{1}", appdir, cliente.Servidor.Porta), false);

            string x = Path.Combine(appdir, "x.txt");
            // Checks the content as well, so a file that exists but is still empty doesn't end the
            // wait early.
            Ambiente.Espera(() => File.Exists(x) && File.ReadAllText(x) == "conteudo", "x.txt fetched by getter.exe run in appdir");
            Assert.True(File.Exists(Path.Combine(appdir, "getter.exe")));
        }

        [Fact]
        public void Getsup_answers_a_file_newer_than_the_last_install_and_refuses_an_older_or_missing_one()
        {
            string maquina = Guid.NewGuid().ToString("N");
            // The server's copy of wsuporte.exe. GETSUP reports its length and compares its last
            // write time with the installs.
            FileInfo wsuporte = new FileInfo(Path.Combine(cliente.Servidor.Pasta, "wsuporte.exe"));

            // With no install for this machine yet, the file counts as new: status 1 with its
            // name, size and version.
            FicheiroInformacao novo = Ambiente.Comando(cliente.Porta, "GETSUP:wsuporte.exe;" + maquina);
            Assert.Equal(1, novo.status);
            Assert.Equal("wsuporte.exe", novo.name);
            Assert.Equal(wsuporte.Length, novo.size);
            Assert.Equal("1.0.0", novo.ver);

            // An install a second later than the file's date makes it old for that machine only;
            // machine names compare without regard to case, as in SQL Server Compact.
            Ambiente.Instalacao("wsuporte.exe", wsuporte.LastWriteTime.AddSeconds(1), maquina.ToUpper());
            // The same machine, now with an install dated after the file: status -1 and the
            // no-update message.
            FicheiroInformacao instalado = Ambiente.Comando(cliente.Porta, "GETSUP:wsuporte.exe;" + maquina);
            Assert.Equal(-1, instalado.status);
            Assert.Equal("Não existe Actualização", instalado.exceptionerror);
            // A different machine name has no install, so the same file is still new for it.
            Assert.Equal(1, Ambiente.Comando(cliente.Porta, "GETSUP:wsuporte.exe;outra" + maquina).status);

            // A file the server doesn't hold gets -1 with a message of its own, distinct from the
            // no-update one.
            FicheiroInformacao inexistente = Ambiente.Comando(cliente.Porta, "GETSUP:nada.exe;" + maquina);
            Assert.Equal(-1, inexistente.status);
            Assert.Equal("Ficheiro Inexistente!", inexistente.exceptionerror);
        }

        [Fact]
        public void Getver_answers_the_listed_version_and_whether_wsuporte_is_newer_than_the_latest_install()
        {
            string maquina = Guid.NewGuid().ToString("N");
            // No install yet for this machine: the answer holds the listed name without its
            // extension, version 1000, suporte 1 because wsuporte.exe counts as newer, and
            // wactualizacoes 0.
            FicheiroInformacao semInstalacao = Ambiente.Comando(cliente.Porta, "GETVER:getter.exe;" + maquina);
            Assert.Equal(1, semInstalacao.status);
            Assert.Equal("getter", semInstalacao.name);
            Assert.Equal("1000", semInstalacao.ver);
            Assert.Equal(1, semInstalacao.suporte);
            Assert.Equal(0, semInstalacao.wactualizacoes);

            // The latest install, in data+hora order, is later than the listed date. The older one
            // has the larger sum of year and hour, so adding them as numbers would pick it.
            Ambiente.Instalacao("wsuporte.exe", new DateTime(2025, 1, 1, 23, 0, 0), maquina);
            // The year after the current one keeps this install later than the listed date
            // whenever the test runs, and its hour of 0 keeps its year-plus-hour sum below the
            // other install's.
            Ambiente.Instalacao("wsuporte.exe", new DateTime(DateTime.Now.Year + 1, 1, 1, 0, 0, 0), maquina);
            // Once the latest install is after the listed date, wsuporte.exe is no longer newer,
            // so suporte drops to 0.
            Assert.Equal(0, Ambiente.Comando(cliente.Porta, "GETVER:getter.exe;" + maquina).suporte);

            // GETVER reports an unknown file with the same status and message as GETSUP.
            FicheiroInformacao inexistente = Ambiente.Comando(cliente.Porta, "GETVER:nada.exe;" + maquina);
            Assert.Equal(-1, inexistente.status);
            Assert.Equal("Ficheiro Inexistente!", inexistente.exceptionerror);
        }

        [Fact]
        public void Getfis_runs_the_installer_from_temp_records_it_and_starts_destino_in_pasta()
        {
            string pasta = Ambiente.PastaNova();
            // Copia.exe under a new name, placed only in pasta, so a fetched x.txt shows that
            // destino.exe was started from there.
            File.Copy(Path.Combine(Ambiente.Programas, "Copia.exe"), Path.Combine(pasta, "destino.exe"));
            // The folder that the command line names for x.txt, kept apart from pasta and Temp.
            string instalado = Ambiente.PastaNova();
            // The installer fetches nothing with this command line; destino, a Copia.exe found only
            // in pasta, fetches x.txt.
            Ambiente.Comando(cliente.Porta, string.Format("GETFIS:instalador.exe;{0};destino.exe;{1};x.txt*{2}*127.0.0.1*{3}", Temp, pasta, instalado, cliente.Servidor.Porta), false);

            // The GETFIS fields are the installer, the folder it goes into, the program to start
            // afterwards, the folder to start it in, and the command line that program receives.
            Ambiente.Espera(() => File.Exists(Path.Combine(instalado, "x.txt")), "destino run from pasta");
            Assert.True(File.Exists(Path.Combine(Temp, "instalador.exe")));
            // One install of the installer is recorded under its own name.
            Assert.Equal(1, Ambiente.Instalacoes("instalador.exe"));
        }
    }

    /// <summary>
    /// In a class of its own, so the client that GETFIA ends belongs to this class's fixture and no
    /// other class's client goes down with it.
    /// </summary>
    public class AutoActualizacaoTests : IClassFixture<Cliente>
    {
        private readonly Cliente cliente;

        public AutoActualizacaoTests(Cliente cliente)
        {
            this.cliente = cliente;
            cliente.Usa();
        }

        [Fact]
        public void Getfia_closes_the_client_runs_the_installer_records_it_and_the_launcher_starts_the_client_again()
        {
            string instalado = Ambiente.PastaNova();
            string temp = Path.Combine(cliente.Dados, "Temp");
            // getter.exe, run here as the installer, gets the command line and fetches x.txt into
            // instalado. temp is the client's Temp folder.
            Ambiente.Comando(cliente.Porta, string.Format("GETFIA:getter.exe;{0};x;y;x.txt*{1}*127.0.0.1*{2}", temp, instalado, cliente.Servidor.Porta), false);

            // The three waits follow the order that the command runs in: the old client exits, the
            // installer runs, and then the launcher brings the client back on the same port.
            Ambiente.Espera(() => cliente.Processo.HasExited, "the old client ends");
            Ambiente.Espera(() => File.Exists(Path.Combine(instalado, "x.txt")), "the installer ran");
            Ambiente.Espera(() => Ambiente.Escuta(cliente.Porta), "the client started again by the launcher");
            // The install is recorded once, under the installer's name.
            Assert.Equal(1, Ambiente.Instalacoes("getter.exe"));
        }
    }

    // One client a machine: a second one ends at its start, and the launcher waits for the old
    // one to end before it starts the client again.
    public class InstanciaTests : IClassFixture<Cliente>
    {
        private readonly Cliente cliente;

        public InstanciaTests(Cliente cliente)
        {
            this.cliente = cliente;
        }

        [Fact]
        public void A_second_client_ends_at_its_start()
        {
            // A second client started with the same home folder as the running one. Its standard
            // output is read below, so the last argument has to redirect it.
            Process segundo = Ambiente.Inicia("ActualizacoesClientFENLARIA.exe", "", cliente.Home, true);
            // Waits up to 20 seconds for it to end on its own.
            bool terminou = segundo.WaitForExit(20000);
            // Ended in any case, so a client still running after the timeout doesn't outlive the
            // test; the assert comes after.
            Ambiente.Termina(segundo);
            Assert.True(terminou);
            // It stops at the other client, not at an error of its own.
            Assert.DoesNotContain("InvalidOperationException", segundo.StandardOutput.ReadToEnd());
        }

        [Fact]
        public void The_launcher_starts_the_client_only_once_the_old_one_has_ended()
        {
            // The launcher starts while the fixture's client is still running.
            Process lancador = Ambiente.Inicia("ActualizacoesClientLaunch.exe", "", cliente.Home);
            // It is still running after 3 seconds, because it waits on the old client.
            Assert.False(lancador.WaitForExit(3000));

            // Ending the old client lets the launcher go on, exit within 10 seconds and start a
            // new client that listens on the same port.
            Ambiente.Termina(cliente.Processo);
            Assert.True(lancador.WaitForExit(10000));
            Ambiente.Espera(() => Ambiente.Escuta(cliente.Porta), "the client started again by the launcher");
        }
    }

    // Copia.exe alone, as formMenu starts it.
    public class CopiaTests : IClassFixture<Servidor>
    {
        /// <summary>
        /// Only the server is needed here, because Copia.exe runs directly and not through the
        /// client.
        /// </summary>
        private readonly Servidor servidor;

        public CopiaTests(Servidor servidor)
        {
            this.servidor = servidor;
        }

        /// <summary>
        /// Runs Copia.exe with the given argument from the server's folder, and returns the trimmed
        /// output and the exit status.
        /// </summary>
        private string Copia(string argumento, out int status)
        {
            Process p = Ambiente.Inicia("Copia.exe", argumento, servidor.Pasta, true);
            // Output is read to the end before WaitForExit, so a full output pipe can't block the
            // child while the test waits on it.
            string saida = p.StandardOutput.ReadToEnd();
            p.WaitForExit();
            // Cast to sbyte, so an exit code that arrives as an unsigned byte reads as the signed
            // status: 255 becomes -1 and 254 becomes -2, while -1 stays -1.
            status = (sbyte)p.ExitCode;
            return saida.Trim();
        }

        [Fact]
        public void Fetches_the_file_into_a_folder_whose_name_the_system_split_at_a_space_and_from_an_IPv6_address()
        {
            // The folder's last part holds a space, and the argument string passes it unquoted.
            string pasta = Path.Combine(Ambiente.PastaNova(), "com espaco");
            Directory.CreateDirectory(pasta);
            int status;
            // Copia.exe prints 1 and exits with 1 once the file is in the folder.
            Assert.Equal("1", Copia(string.Format("x.txt*{0}*127.0.0.1*{1}*u*p*d", pasta, servidor.Porta), out status));
            Assert.Equal(1, status);
            Assert.Equal("conteudo", File.ReadAllText(Path.Combine(pasta, "x.txt")));

            // A server at an IPv6 address.
            pasta = Ambiente.PastaNova();
            // ::1 is the IPv6 loopback address, used with the same server port.
            Assert.Equal("1", Copia(string.Format("x.txt*{0}*::1*{1}*u*p*d", pasta, servidor.Porta), out status));
            Assert.Equal("conteudo", File.ReadAllText(Path.Combine(pasta, "x.txt")));
        }

        [Fact]
        public void Reports_a_missing_file_and_a_missing_server()
        {
            string pasta = Ambiente.PastaNova();
            int status;
            // A file the server lacks prints -1 with the file's name, exits with -1 and leaves the
            // folder empty.
            Assert.Equal("-1 File not found: nada.txt", Copia(string.Format("nada.txt*{0}*127.0.0.1*{1}*u*p*d", pasta, servidor.Porta), out status));
            Assert.Equal(-1, status);
            Assert.Empty(Directory.GetFiles(pasta));

            // No server listens on a free port, so the fetch fails with -2; only the prefix of the
            // message is checked.
            Assert.StartsWith("-2 ", Copia(string.Format("x.txt*{0}*127.0.0.1*{1}*u*p*d", pasta, Ambiente.PortaLivre()), out status));
            Assert.Equal(-2, status);
        }
    }
}
