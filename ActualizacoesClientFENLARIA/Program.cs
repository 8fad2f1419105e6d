using System;
using System.Threading;
using System.Windows.Forms;
using WinJalridorLib;

namespace ActualizacoesClientFENLARIA
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            #region Verifica se já está em execução
           #if (!DEBUG)
            Mutex mtx = new Mutex(false, "OnlyRunsOncePerSystem");
            if (!mtx.WaitOne(0, false))
            {
                Application.Exit();
                return;
            }
            #endif
            #endregion
            lib.CheckonlineFinished = false;

            #region Verifica se está ou não com version online
            


#if (!DEBUG)
            DialogCheckonline theChild = new DialogCheckonline();
            theChild.StartPosition = FormStartPosition.CenterScreen;
            theChild.WindowState = FormWindowState.Normal;
            theChild.ShowDialog();
            if (!lib.Runsonline)
            {
                Application.Exit();
                return;
            }
#endif
            #endregion
            
            
            
            
            Application.Run(new formMenu());
            
        }
    }
}
