/*
 * Puts the configuration dialog into English. The constructor runs after formConfigura's own, so
 * its texts replace the ones set there, including the two message strings, whose {0} placeholder
 * is kept. MostraSuporte is overridden to show the English support dialog modally over this form.
 */
using System.Windows.Forms;

namespace ActualizacoesClientFENLARIA
{
    /// <summary>
    /// formConfigura in English; its button opens formSuporte_EN.
    /// </summary>
    public class formConfigura_EN : formConfigura
    {
        public formConfigura_EN()
        {
            lblIPAddress.Text = "Server (IP address)";
            lblPort.Text = "Server port";
            lblPortLocal.Text = "Local port";
            lblTimeout.Text = "Timeout (seconds)";
            lblDominio.Text = "Domain";
            lblUtilizador.Text = "User";
            lblPassword.Text = "Password";
            lblDominioShare.Text = "Share domain";
            lblUtilizadorShare.Text = "Share user";
            lblPasswordShare.Text = "Share password";
            lblPathLog.Text = "Log folder";
            lblLanguage.Text = "Language";
            chkActivaLog.Text = "Log enabled";
            butSuporte.Text = "&Installations list";
            butGravar.Text = "&Save";
            butCancelar.Text = "&Cancel";
            this.Text = "Configurations";
            msgSemServidor = "Enter the server address.";
            msgPortaOcupada = "The local port {0} is in use.";
        }

        protected override void MostraSuporte()
        {
            formSuporte_EN dlgSuporte = new formSuporte_EN();
            dlgSuporte.ShowDialog(this);
            // ShowDialog returns only when the dialog closes, and a form shown modally is hidden
            // rather than disposed on closing, hence the explicit Dispose.
            dlgSuporte.Dispose();
        }
    }
}
