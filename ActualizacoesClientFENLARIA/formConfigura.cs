/*
 * Load copies the MainMod values into the controls. Language codes go into codigosLingua,
 * index-parallel to the names in cmbLanguage. Gravar rebuilds the table's contents from the
 * controls, trimming the text fields and encrypting both passwords with Efun.EncryptData, and then
 * has MainMod reload them. The list of installations opens through a virtual method.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlServerCe;
using System.Windows.Forms;
using WinJalridorLib;

namespace ActualizacoesClientFENLARIA
{
    /// <summary>
    /// Edits the single Configura row. Gravar checks the server address and the local port, writes
    /// the row and reads it back into MainMod; Cancelar changes nothing.
    /// </summary>
    public partial class formConfigura : Form
    {
        /// <summary>
        /// Protected, so a derived form can replace the texts. The {0} in msgPortaOcupada receives
        /// the local port number.
        /// </summary>
        protected string msgSemServidor = "Indique o endereço do servidor.";
        protected string msgPortaOcupada = "A porta local {0} está ocupada.";
        private readonly List<string> codigosLingua = new List<string>();

        public formConfigura()
        {
            InitializeComponent();
            MainMod.SetIcon(this);
        }

        private void formConfigura_Load(object sender, EventArgs e)
        {
            txtIPAddress.Text = MainMod.ipaddress;
            // The NumericUpDown range is 0 to 65535, and a stored value outside it makes this
            // setter throw.
            numPort.Value = MainMod.port;
            numPortLocal.Value = MainMod.portlocal;
            numTimeout.Value = MainMod.timeout;
            txtDominio.Text = MainMod.domain;
            txtUtilizador.Text = MainMod.uid;
            txtPassword.Text = MainMod.pwd;
            txtDominioShare.Text = MainMod.domain_share;
            txtUtilizadorShare.Text = MainMod.uid_share;
            txtPasswordShare.Text = MainMod.pwd_share;
            txtPathLog.Text = MainMod.pathlog;
            chkActivaLog.Checked = MainMod.activalog;

            // Lista_Lingua holds "code:name" pairs; the list shows the names and keeps the codes.
            foreach (string item in MainMod.Lista_Lingua.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                // Every item must contain ':'. "pt:Português" adds code "pt" and shows
                // "Português", while an item without a colon throws at partes[1].
                string[] partes = item.Split(':');
                codigosLingua.Add(partes[0]);
                cmbLanguage.Items.Add(partes[1]);
            }
            // An unknown code gives IndexOf -1, which is clamped to 0, the first language. An
            // empty Lista_Lingua leaves no items, and index 0 then throws.
            cmbLanguage.SelectedIndex = Math.Max(0, codigosLingua.IndexOf(MainMod.lingua.Trim()));
        }

        private void butGravar_Click(object sender, EventArgs e)
        {
            if (txtIPAddress.Text.Trim().Length == 0)
            {
                Efun.AlertB(msgSemServidor, this.Text, "error", "OK");
                return;
            }
            if (!MainMod.TesteIPPort("127.0.0.1", (int)numPortLocal.Value))
            {
                Efun.AlertB(string.Format(msgPortaOcupada, numPortLocal.Value), this.Text, "error", "OK");
                return;
            }

            try
            {
                SqlCeConnection conn = new SqlCeConnection(MainMod.connLocal);
                conn.Open();
                // Deleting every row before the insert keeps Configura at one row. The same
                // command is then reused with a new text and parameters.
                SqlCeCommand cmd = new SqlCeCommand("Delete from Configura", conn);
                cmd.ExecuteNonQuery();

                cmd.CommandText = "Insert into Configura (Port,PortLocal,Timeout,IPAddress,Dominio,Utilizador,Password,DominioShare,UtilizadorShare,PasswordShare,PathLog,ActivaLog,Language) " +
                    "values (@port,@portlocal,@timeout,@ipaddress,@dominio,@utilizador,@password,@dominioshare,@utilizadorshare,@passwordshare,@pathlog,@activalog,@language)";
                cmd.Parameters.AddWithValue("@port", (int)numPort.Value);
                cmd.Parameters.AddWithValue("@portlocal", (int)numPortLocal.Value);
                cmd.Parameters.AddWithValue("@timeout", (int)numTimeout.Value);
                cmd.Parameters.AddWithValue("@ipaddress", txtIPAddress.Text.Trim());
                cmd.Parameters.AddWithValue("@dominio", txtDominio.Text.Trim());
                cmd.Parameters.AddWithValue("@utilizador", txtUtilizador.Text.Trim());
                // The passwords are not trimmed. An empty one is stored as "", and reading them
                // back needs the same chave passed to Efun.DecryptData.
                cmd.Parameters.AddWithValue("@password", Efun.EncryptData(txtPassword.Text, "actualiza"));
                cmd.Parameters.AddWithValue("@dominioshare", txtDominioShare.Text.Trim());
                cmd.Parameters.AddWithValue("@utilizadorshare", txtUtilizadorShare.Text.Trim());
                cmd.Parameters.AddWithValue("@passwordshare", Efun.EncryptData(txtPasswordShare.Text, "actualiza"));
                cmd.Parameters.AddWithValue("@pathlog", txtPathLog.Text.Trim());
                cmd.Parameters.AddWithValue("@activalog", chkActivaLog.Checked ? 1 : 0);
                // Maps the shown name back to its code through the parallel list.
                cmd.Parameters.AddWithValue("@language", codigosLingua[cmbLanguage.SelectedIndex]);
                cmd.ExecuteNonQuery();

                cmd.Dispose();
                conn.Close();
                conn.Dispose();
            }
            catch (Exception ex)
            {
                // Any failure while opening, deleting or inserting shows its message and keeps the
                // dialog open, without reloading MainMod.
                Efun.AlertB(ex.Message, this.Text, "error", "OK");
                return;
            }

            // Reached only after a successful write. Setting DialogResult closes the modal form
            // and makes ShowDialog return OK.
            MainMod.LoadConfigura();
            this.DialogResult = DialogResult.OK;
        }

        private void butCancelar_Click(object sender, EventArgs e)
        {
            // Closing a modal form without a DialogResult makes ShowDialog return Cancel. Esc does
            // the same through CancelButton.
            this.Close();
        }

        private void butSuporte_Click(object sender, EventArgs e)
        {
            MostraSuporte();
        }

        /// <summary>
        /// Virtual, so a derived form can show another dialog. A form shown with ShowDialog is not
        /// disposed on close, hence the explicit Dispose.
        /// </summary>
        protected virtual void MostraSuporte()
        {
            formSuporte dlgSuporte = new formSuporte();
            dlgSuporte.ShowDialog(this);
            dlgSuporte.Dispose();
        }
    }
}
