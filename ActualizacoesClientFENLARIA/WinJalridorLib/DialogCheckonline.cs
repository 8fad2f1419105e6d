/*
 * A wait window that runs the online check on a worker thread once it is on screen, then closes
 * itself. The worker writes its answer into lib's static fields before the close is queued back to
 * the UI thread.
 */
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using Checkonline;

namespace WinJalridorLib {
    /// <summary>
    /// Asks the online check, off the UI thread, whether this program may run. It sets
    /// lib.Runsonline to the answer and lib.CheckonlineFinished, then closes itself.
    /// </summary>
    public class DialogCheckonline : Form {
        public DialogCheckonline() {
            Label texto = new Label();
            texto.Text = "A verificar a licença online...";
            texto.Dock = DockStyle.Fill;
            texto.TextAlign = ContentAlignment.MiddleCenter;
            this.Controls.Add(texto);
            this.ClientSize = new Size(300, 60);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.ControlBox = false;
            this.ShowInTaskbar = false;
            this.Text = Application.ProductName;
            this.Shown += DialogCheckonline_Shown;
        }

        /// <summary>
        /// Starting the check in Shown, not in the constructor, means the window handle exists by
        /// the time the worker calls BeginInvoke.
        /// </summary>
        private void DialogCheckonline_Shown(object sender, System.EventArgs e) {
            Thread verifica = new Thread(() => {
                // Any exception from Verifica is swallowed and leaves resposta false, so a failed
                // check counts as a "no".
                bool resposta = false;
                try {
                    resposta = ServicoCheckonline.Verifica(Application.ProductName);
                } catch {
                }
                lib.Runsonline = resposta;
                lib.CheckonlineFinished = true;
                // Close must run on the UI thread. BeginInvoke queues it there without blocking
                // the worker.
                this.BeginInvoke(new MethodInvoker(this.Close));
            });
            // As a background thread it does not keep the process alive if the program exits
            // first.
            verifica.IsBackground = true;
            verifica.Start();
        }
    }
}
