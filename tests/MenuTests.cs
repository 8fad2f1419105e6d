/*
 * Runs the tray menu form and its dialogs inside the test process. Each dialog is answered by a
 * handler registered with Ambiente.QuandoAbrir before the action that opens it. State lives in
 * MainMod's static fields and the local database, so each test begins with Ambiente.NovaMaquina,
 * and the port the service should listen on is read from MainMod.portlocal. Private parts of the
 * forms are reached by reflection: the tray icon field and NotifyIcon's protected double-click
 * raiser. Tests that start the service end it through the tray's close item.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Windows.Forms;
using ActualizacoesClientFENLARIA;
using Xunit;

namespace ActualizacoesClient.Tests
{
    // The tray service's window and its configuration dialog, in this process as Program runs
    // them in the Debug build.
    public class MenuTests
    {
        /// <summary>
        /// Reads a private instance field of formMenu by name. If the name matches no field,
        /// GetField gives null and GetValue throws.
        /// </summary>
        private static object Campo(formMenu menu, string nome)
        {
            return typeof(formMenu).GetField(nome, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(menu);
        }

        private static string Estado(formMenu menu)
        {
            // Text of the first item of the form's first StatusStrip, the connection line.
            return menu.Controls.OfType<StatusStrip>().First().Items[0].Text;
        }

        private static NotifyIcon Icone(formMenu menu)
        {
            // The tray icon is only held in a private field, named notifyIcon1.
            return (NotifyIcon)Campo(menu, "notifyIcon1");
        }

        // Starts the menu on a new machine; the first dialog gets the server address and Gravar.
        private static formMenu Inicia(int porta, Action<Form> tambem = null)
        {
            // Registered before the menu exists, because on a new machine the dialog opens while
            // the menu is being shown.
            Ambiente.QuandoAbrir(f => f is formConfigura, f =>
            {
                // Fills the server address, server port 4999 and the local port to listen on.
                // tambem can change more fields before Gravar saves them.
                Ambiente.Preenche(f, "127.0.0.1", 4999, porta);
                if (tambem != null) tambem(f);
                Ambiente.Carrega(f, "butGravar");
            });
            formMenu menu = new formMenu();
            menu.Show();
            return menu;
        }

        private static void FechaServico(formMenu menu)
        {
            // The first item of the context menu is the tray's close command.
            Icone(menu).ContextMenuStrip.Items[0].PerformClick();
        }

        [Fact]
        public void Start_on_a_new_machine_asks_for_the_settings_then_serves_hidden_with_the_status_line()
        {
            Ambiente.NovaMaquina();
            // Read after NovaMaquina, because the service is expected to listen on this port.
            int porta = MainMod.portlocal;
            formMenu menu = Inicia(porta);

            // Once configured, the menu serves hidden, with the status line already set.
            Assert.False(menu.Visible);
            Assert.Equal("Ligado a - 127.0.0.1", Estado(menu));
            Assert.Equal("Fechar Serviço de Actualizações", Icone(menu).ContextMenuStrip.Items[0].Text);
            Assert.True(Ambiente.Escuta(porta));
            FechaServico(menu);
        }

        [Fact]
        public void Tray_close_unmaps_stops_the_service_and_ends_the_menu()
        {
            Ambiente.NovaMaquina();
            int porta = MainMod.portlocal;
            formMenu menu = Inicia(porta);

            FechaServico(menu);
            Assert.True(menu.IsDisposed);
            // Closing from the tray disposes the menu and leaves nothing listening on the port.
            Assert.False(Ambiente.Escuta(porta));
        }

        [Fact]
        public void Tray_double_click_shows_the_window_at_the_top_right_and_Fechar_hides_it()
        {
            Ambiente.NovaMaquina();
            formMenu menu = Inicia(MainMod.portlocal);

            // OnDoubleClick is protected, so reflection raises the double-click that a user would
            // make.
            MethodInfo duploClique = typeof(NotifyIcon).GetMethod("OnDoubleClick", BindingFlags.NonPublic | BindingFlags.Instance);
            duploClique.Invoke(Icone(menu), new object[] { EventArgs.Empty });
            Assert.True(menu.Visible);
            Assert.Equal(FormWindowState.Normal, menu.WindowState);
            Assert.Equal(30, menu.Top);
            // The window sits 30 pixels down and 120 pixels in from the right edge. With a right
            // edge of 1920 and a width of 400, Left is 1400.
            Assert.Equal(Screen.PrimaryScreen.Bounds.Right - menu.Width - 120, menu.Left);

            // The second item of the main menu is Fechar.
            menu.MainMenuStrip.Items[1].PerformClick();
            Ambiente.Espera(() => !menu.Visible, "hidden after Fechar", 10);

            // Shown again after Fechar, it is visible, not left hidden behind its frame.
            duploClique.Invoke(Icone(menu), new object[] { EventArgs.Empty });
            Assert.True(menu.Visible);
            FechaServico(menu);
        }

        [Fact]
        public void Configuracoes_stops_the_service_for_the_dialog_then_starts_it_with_the_new_language()
        {
            Ambiente.NovaMaquina();
            int porta = MainMod.portlocal;
            formMenu menu = Inicia(porta);

            bool parado = false;
            // While the dialog is open, this handler records whether the port has already stopped
            // listening, then picks the second language and saves.
            Ambiente.QuandoAbrir(f => f is formConfigura, f =>
            {
                parado = !Ambiente.Escuta(porta);
                ((ComboBox)f.Controls["cmbLanguage"]).SelectedIndex = 1;
                Ambiente.Carrega(f, "butGravar");
            });
            // The first menu item opens the dialog. The handler has run by the time the asserts
            // check its results.
            menu.MainMenuStrip.Items[0].PerformClick();

            Assert.True(parado);
            // Language index 1 switched the status line, the menu and the tray texts to English,
            // and the service listens again.
            Assert.Equal("Connected to - 127.0.0.1", Estado(menu));
            Assert.Equal("Configurations", menu.MainMenuStrip.Items[0].Text);
            Assert.Equal("Close Update Service", Icone(menu).ContextMenuStrip.Items[0].Text);
            Assert.True(Ambiente.Escuta(porta));

            // In English the menu opens the English dialog; Cancel there changes nothing.
            Type aberto = null;
            Ambiente.QuandoAbrir(f => f is formConfigura, f =>
            {
                aberto = f.GetType();
                f.Controls["txtIPAddress"].Text = "outro";
                Ambiente.Carrega(f, "butCancelar");
            });
            menu.MainMenuStrip.Items[0].PerformClick();
            // The menu in English opens formConfigura_EN, and Cancel drops the address typed
            // there.
            Assert.Equal(typeof(formConfigura_EN), aberto);
            Assert.Equal("Connected to - 127.0.0.1", Estado(menu));
            FechaServico(menu);
        }

        [Fact]
        public void Saved_settings_and_passwords_come_back_at_the_next_start_without_the_dialog()
        {
            Ambiente.NovaMaquina();
            int porta = MainMod.portlocal;
            FechaServico(Inicia(porta, f =>
            {
                f.Controls["txtPassword"].Text = "segredo";
                f.Controls["txtPasswordShare"].Text = "da partilha";
            }));
            // No configura row holds the password as it was typed.
            Assert.Equal(0, Ambiente.Conta("Select count(*) from configura where password=@valor", "segredo"));

            // A new start: the settings are only in the database.
            MainMod.ipaddress = MainMod.pwd = MainMod.pwd_share = "";
            // A port other than the saved 4999, so the value read back from the database shows in
            // the assert.
            MainMod.port = 4443;
            bool dialogo = false;
            // The Timer is kept so it can be disposed once Show returns; otherwise this handler
            // could answer a dialog opened later.
            System.Windows.Forms.Timer espera = Ambiente.QuandoAbrir(f => f is formConfigura, f =>
            {
                dialogo = true;
                Ambiente.Carrega(f, "butCancelar");
            });
            formMenu menu = new formMenu();
            menu.Show();
            espera.Dispose();

            // With settings saved, the start opens no dialog, and the address, port and both
            // passwords come back from the database.
            Assert.False(dialogo);
            Assert.Equal("Ligado a - 127.0.0.1", Estado(menu));
            Assert.Equal(4999, MainMod.port);
            Assert.Equal("segredo", MainMod.pwd);
            Assert.Equal("da partilha", MainMod.pwd_share);
            FechaServico(menu);
        }

        [Fact]
        public void Closing_the_first_dialog_with_no_server_ends_the_menu()
        {
            Ambiente.NovaMaquina();
            // Cancel on the first dialog leaves no server address.
            Ambiente.QuandoAbrir(f => f is formConfigura, f => Ambiente.Carrega(f, "butCancelar"));
            formMenu menu = new formMenu();
            // Mono disposes a form that closes in its Load, and Show then throws.
            Record.Exception(() => menu.Show());
            // Whether or not Show threw, the menu ends disposed and nothing listens on the local
            // port.
            Assert.True(menu.IsDisposed);
            Assert.False(Ambiente.Escuta(MainMod.portlocal));
        }

        [Fact]
        public void Gravar_refuses_an_empty_server_and_a_busy_local_port_and_saves_nothing()
        {
            Ambiente.NovaMaquina();
            MainMod.ActualizaDB();
            // Port 0 lets the system pick a free port, which stays taken while the listener runs.
            TcpListener ocupada = new TcpListener(IPAddress.Loopback, 0);
            ocupada.Start();
            int porta = ((IPEndPoint)ocupada.LocalEndpoint).Port;
            using (formConfigura d = new formConfigura())
            {
                d.Show();
                Ambiente.Preenche(d, "", 4443, Ambiente.PortaLivre());
                // The returned function gives the text of the message box that is answered with
                // OK.
                Func<string> mensagem = Ambiente.Responde("OK");
                Ambiente.Carrega(d, "butGravar");
                Assert.Equal("Indique o endereço do servidor.", mensagem());

                Ambiente.Preenche(d, "127.0.0.1", 4443, porta);
                mensagem = Ambiente.Responde("OK");
                Ambiente.Carrega(d, "butGravar");
                // The message names the busy port.
                Assert.Equal(string.Format("A porta local {0} está ocupada.", porta), mensagem());
            }
            ocupada.Stop();
            // Neither refused Gravar wrote a configura row or set the address.
            Assert.Equal(0, Ambiente.Conta("Select count(*) from configura"));
            Assert.Equal("", MainMod.ipaddress);
        }

        [Fact]
        public void The_dialog_button_opens_the_install_list_in_the_dialog_language()
        {
            Ambiente.NovaMaquina();
            MainMod.ActualizaDB();
            // formConfigura_EN is a formConfigura, so both language versions go through the same
            // loop.
            foreach (formConfigura d in new formConfigura[] { new formConfigura(), new formConfigura_EN() })
            {
                Type aberto = null;
                Ambiente.QuandoAbrir(f => f is formSuporte || f is formSuporte_EN, f =>
                {
                    aberto = f.GetType();
                    Ambiente.Carrega(f, "butCancelar");
                });
                d.Show();
                Ambiente.Carrega(d, "butSuporte");
                // Each dialog opens the install list in its own language.
                Assert.Equal(d is formConfigura_EN ? typeof(formSuporte_EN) : typeof(formSuporte), aberto);
                d.Dispose();
            }
        }
    }
}
