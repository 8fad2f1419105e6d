/*
 * Checks the install list dialogs in both languages, the log switch of the configuration dialog,
 * and the online-check dialog, all run in the test process. The list and log tests start from a
 * fresh machine's database. Instalacoes seeds two wsuporte.exe installs and one app.exe install
 * for machine m; the list shows the first two in gridSuporte and the third in gridActualizacoes.
 * Deletions are confirmed through message boxes answered by Ambiente.Responde, and the install
 * counts are read back from the database after each step.
 */
using System;
using System.IO;
using System.Windows.Forms;
using ActualizacoesClientFENLARIA;
using WinJalridorLib;
using Xunit;

namespace ActualizacoesClient.Tests
{
    public class SuporteTests
    {
        private static void Instalacoes()
        {
            Ambiente.NovaMaquina();
            MainMod.ActualizaDB();
            // Two wsuporte.exe installs a month apart and a later app.exe install, all for machine
            // m.
            Ambiente.Instalacao("wsuporte.exe", new DateTime(2026, 1, 1, 10, 0, 0), "m");
            Ambiente.Instalacao("wsuporte.exe", new DateTime(2026, 2, 1, 9, 0, 0), "m");
            Ambiente.Instalacao("app.exe", new DateTime(2026, 3, 1, 8, 0, 0), "m");
        }

        [Fact]
        public void Lists_support_and_client_installs_newest_first_and_deletes_the_selected_one_after_confirmation()
        {
            Instalacoes();
            using (formSuporte f = new formSuporte())
            {
                f.Show();
                WinGrid suporte = (WinGrid)f.Controls["gridSuporte"];
                WinGrid actualizacoes = (WinGrid)f.Controls["gridActualizacoes"];
                // Both wsuporte.exe installs, newest first. LeConteudo gives the stored form of
                // the date with true and the column's display format with false.
                Assert.Equal(2, suporte.Rows.Count);
                Assert.Equal("2026-02-01", suporte.LeConteudo(0, "Data", true));
                Assert.Equal("01-01-2026", suporte.LeConteudo(1, "Data", false));
                Assert.Equal(1, actualizacoes.Rows.Count);

                // Selects the older install, which is second in newest-first order.
                suporte.SeleccionaLinha(1);
                // Answering Não keeps both records.
                Func<string> pergunta = Ambiente.Responde("Não");
                Ambiente.Carrega(f, "butEliminarSuporte");
                Assert.Equal("Confirma a eliminação do registo?", pergunta());
                Assert.Equal(2, Ambiente.Instalacoes("wsuporte.exe"));

                // A click on the Data header sorts oldest first; the selection keeps its record.
                Ambiente.Cabecalho((DataGridView)suporte.Controls[0], "Data");
                // The older install now comes first.
                Assert.Equal("2026-01-01", suporte.LeConteudo(0, "Data", true));

                // The next confirmation is answered with Sim.
                Ambiente.Responde("Sim");
                Ambiente.Carrega(f, "butEliminarSuporte");
                // The deleted install is the selected older one, even though its row moved, and
                // the app.exe record is untouched.
                Assert.Equal(1, Ambiente.Instalacoes("wsuporte.exe"));
                Assert.Equal(1, suporte.Rows.Count);
                Assert.Equal("2026-02-01", suporte.LeConteudo(0, "Data", true));
                Assert.Equal(1, Ambiente.Instalacoes("app.exe"));

                // A new app.exe install shows only after the refresh button reloads the list.
                Ambiente.Instalacao("app.exe", new DateTime(2026, 4, 1, 8, 0, 0), "m");
                Ambiente.Carrega(f, "butRefreshVersaoInstalada");
                Assert.Equal(2, actualizacoes.Rows.Count);
            }
        }

        [Fact]
        public void The_English_list_asks_in_English_and_deletes_a_client_install_on_Yes()
        {
            Instalacoes();
            using (formSuporte_EN f = new formSuporte_EN())
            {
                f.Show();
                Func<string> pergunta = Ambiente.Responde("Yes");
                // The single app.exe row is the one deleted, and the two wsuporte.exe installs
                // stay.
                Ambiente.Carrega(f, "butEliminaractualizacoes");
                Assert.Equal("Confirm record deletion ?", pergunta());
                Assert.Equal(0, Ambiente.Instalacoes("app.exe"));
                Assert.Equal(2, Ambiente.Instalacoes("wsuporte.exe"));
            }
        }

        [Fact]
        public void The_log_goes_to_PathLog_while_ActivaLog_is_on_and_nowhere_when_off()
        {
            Ambiente.NovaMaquina();
            MainMod.ActualizaDB();
            string pasta = Ambiente.PastaNova();
            string log = Path.Combine(pasta, "ActualizacoesClientFENLARIA.log");
            using (formConfigura d = new formConfigura())
            {
                d.Show();
                // Fills the address and the ports, then points the log at a new folder through the
                // path box.
                Ambiente.Preenche(d, "127.0.0.1", 4443, Ambiente.PortaLivre());
                d.Controls["txtPathLog"].Text = pasta;
                // Saved with the log switch as the dialog shows it; the write below shows the
                // switch is on.
                Ambiente.Carrega(d, "butGravar");
                MainMod.WriteLog("mensagem", "erro", false);
                // A log line holds tab-separated fields that end with the message and the error
                // text, then CRLF.
                Assert.Contains("\tmensagem\terro\r\n", File.ReadAllText(log));

                ((CheckBox)d.Controls["chkActivaLog"]).Checked = false;
                // Saved again with the log switched off.
                Ambiente.Carrega(d, "butGravar");
                MainMod.WriteLog("outra", "", true);
                Assert.DoesNotContain("outra", File.ReadAllText(log));
                // While the log is off, PathLogFile names no existing file.
                Assert.False(File.Exists(MainMod.PathLogFile));
            }
        }

        [Fact]
        public void The_online_check_refuses_and_the_dialog_closes_itself()
        {
            // Static flags on lib mark the check as running and not finished.
            lib.Runsonline = true;
            lib.CheckonlineFinished = false;
            using (DialogCheckonline d = new DialogCheckonline())
            {
                // ShowDialog returns because the dialog closes itself when the check refuses.
                d.ShowDialog();
            }
            Assert.True(lib.CheckonlineFinished);
            Assert.False(lib.Runsonline);
        }
    }
}
