/*
 * Runs a tray-resident updates client that listens on a local TCP port for text commands and acts
 * on them by copying files from an update server and starting programs. Load refuses a second copy
 * in the same session, loads the configuration, asks for a server address if none is set, maps the
 * server's share with net use and starts the Ipdaemon listener on 127.0.0.1. OnDataIn dispatches
 * on a seven-character prefix: three commands copy a file through Copia.exe and launch programs,
 * and two reply with an XML-serialized FicheiroInformacao on the same connection. GETFIA hands off
 * through m_file and m_cmdline to a two-second timer, whose handler shuts the listener, runs the
 * copied file and closes the form. The configuration menu stops the share mapping and listener
 * before its dialog and restarts them afterwards, so changed settings take effect.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.IO;
using System.Threading;
using System.Xml.Serialization;
using WinJalridorLib;
using Client;

namespace ActualizacoesClientFENLARIA
{
    public partial class formMenu : Form
    {

        /// <summary>
        /// One-shot delay for GETFIA: started after the copy finishes, and its Elapsed handler
        /// stops it on the first tick, so it fires once 2000 ms later per GETFIA command.
        /// </summary>
        System.Timers.Timer timerActualizaWActualizacoes = new System.Timers.Timer(2000);
        /// <summary>
        /// File name only, without folder, set by GETFIA and read by the timer handler, which looks
        /// it up in MainMod.PathLocalFilesTemp; it must be set before the timer starts.
        /// </summary>
        String m_file = "";
        String m_cmdline = "";


        public formMenu()
        {
            InitializeComponent();
            // Under Mono the designer's Minimized becomes the initial state the window manager
            // gives the window whenever it is shown, out of step with Mono: an empty frame at
            // start, and shows that formMenu_Resize hides again. Under Mono the window is created
            // Normal; formMenu_Load minimizes it as before.
            if (Type.GetType("Mono.Runtime") != null) this.WindowState = FormWindowState.Normal;
            MainMod.SetIcon(this);

            // The form is given to the component as the object to raise its events through, so the
            // OnConnected and OnDataIn handlers can touch controls and start the form's timer.
            ipServer.InvokeThrough = this;
            ipServer.OnConnected += new nsoftware.IPWorks.Ipdaemon.OnConnectedHandler(ipServer_OnConnected);
            ipServer.OnDataIn += new nsoftware.IPWorks.Ipdaemon.OnDataInHandler(ipServer_OnDataIn);
            timerActualizaWActualizacoes.Elapsed += new System.Timers.ElapsedEventHandler(timerActualizaWActualizacoes_Elapsed);
            // Elapsed closes the service and the window, so it runs on the window's thread.
            timerActualizaWActualizacoes.SynchronizingObject = this;
        }



        #region Language
        /// <summary>
        /// Only "PT" and "EN" are handled; any other MainMod.lingua leaves the designer's texts.
        /// The title and tray tooltip carry Application.ProductVersion, e.g. "Updates Ver.1.2.3.4".
        /// </summary>
        void setLanguage()
        {
            if (MainMod.lingua == "PT")
            {
                configuraçõesToolStripMenuItem.Text = "Configurações";
                fecharToolStripMenuItem.Text = "Fechar";
                
                this.Text = String.Format("Actualizações Ver.{0}", Application.ProductVersion);
                notifyIcon1.Text = String.Format("JALRIDOR - Actualizações Ver.{0}", Application.ProductVersion);
                fecharServicoToolStripMenuItem.Text = "Fechar Serviço de Actualizações";
                
            }

            if (MainMod.lingua == "EN")
            {
                configuraçõesToolStripMenuItem.Text = "Configurations";
                fecharToolStripMenuItem.Text = "Close";

                this.Text = String.Format("Updates Ver.{0}",Application.ProductVersion);
                notifyIcon1.Text = String.Format("JALRIDOR - Updates Ver.{0}", Application.ProductVersion);
                fecharServicoToolStripMenuItem.Text = "Close Update Service";
            }

        }
        #endregion


        /// <summary>
        /// Fechar does not quit: minimizing fires formMenu_Resize, which hides the window, leaving
        /// only the tray icon. The application ends only through the tray menu's close item or when
        /// Load closes the form.
        /// </summary>
        private void fecharToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Under Mono minimizing goes through the window manager, and a window shown again
            // afterwards still counts as minimized until the manager's answer comes, so
            // formMenu_Resize hides it at once; under Mono Fechar hides it directly.
            if (Type.GetType("Mono.Runtime") != null) { this.Hide(); return; }
            this.WindowState = FormWindowState.Minimized;
        }

        /// <summary>
        /// Every path that minimizes the form ends here, so a minimized window is never left on the
        /// taskbar; notifyIcon1_DoubleClick is the way back.
        /// </summary>
        private void formMenu_Resize(object sender, EventArgs e)
        {
            if (FormWindowState.Minimized == this.WindowState)
            {
                this.Hide();
                // Retira reads this.Handle, and reading Handle before the native window exists
                // would create one, so it runs only once the handle is there.
                if (Type.GetType("Mono.Runtime") != null && this.IsHandleCreated) Retira();
            }

           
        }

        // Mono hides a window without telling the window manager (ICCCM 4.1.4), so at start, when
        // Mono maps the window and hides it again at once, the manager can still map it afterwards
        // and keep its empty frame on screen. XWithdrawWindow, on Mono's own X connection so that
        // it comes after that map, tells the manager.
        [System.Runtime.InteropServices.DllImport("libX11")]
        static extern int XWithdrawWindow(IntPtr display, IntPtr window, int screen);

        /// <summary>
        /// Works only on Mono's X11 backend: it reaches into Mono's internal Windows Forms types by
        /// reflection, so it is called only when Mono.Runtime is present.
        /// </summary>
        void Retira()
        {
            // The internal types are looked up in the assembly that defines Form, which under Mono
            // is its own System.Windows.Forms.
            System.Reflection.Assembly swf = typeof(Form).Assembly;
            // Mono's static, non-public DisplayHandle field is its open X display connection;
            // using it rather than a new connection keeps the withdraw request ordered after
            // Mono's own map.
            IntPtr display = (IntPtr)swf.GetType("System.Windows.Forms.XplatUIX11").GetField("DisplayHandle", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null);
            // Hwnd.ObjectFromHandle maps the Windows Forms handle to Mono's per-window record,
            // which holds the X window ids.
            object hwnd = swf.GetType("System.Windows.Forms.Hwnd").GetMethod("ObjectFromHandle").Invoke(null, new object[] { this.Handle });
            // WholeWindow is the outer X window that the window manager frames, so that is the one
            // withdrawn; screen 0 is passed as the screen number.
            XWithdrawWindow(display, (IntPtr)hwnd.GetType().GetProperty("WholeWindow").GetValue(hwnd, null), 0);
        }

        /// <summary>
        /// Show comes before WindowState = Normal so the hidden form is restored visibly;
        /// positionform runs first so it appears at the top right, not at its last place.
        /// </summary>
        private void notifyIcon1_DoubleClick(object sender, EventArgs e)
        {
            positionform();
            this.Show();
            this.WindowState = FormWindowState.Normal;
            this.Activate();
        }

        /// <summary>
        /// Order matters: the share mapping is removed and the listener shut and disposed before
        /// Close, since closing the main form ends Application.Run and the process.
        /// </summary>
        private void fecharServicoToolStripMenuItem_Click(object sender, EventArgs e)
        {
            StopNetUse();

            ipServer.Shutdown();
            ipServer.Dispose();
            this.Close();
        }

        /// <summary>
        /// Start-up sequence: single-copy check, database and configuration load, address prompt if
        /// needed, then share mapping and listener, then hide to tray. Any Close here ends the
        /// application before the listener starts.
        /// </summary>
        private void formMenu_Load(object sender, EventArgs e)
        {
            Process actualProcess = Process.GetCurrentProcess(); // Cache current process.
            // A copy counts as a duplicate only when Processos.NomePrograma returns this process's
            // name for it and it runs in the same session, so each logged-on user can have one
            // copy.
            Process[] procs = Process.GetProcesses();
            foreach (Process proc in procs)
            {
                if (actualProcess.Id != proc.Id && // Don't check current process since we know it is running.
                    actualProcess.ProcessName == Processos.NomePrograma(proc) && // Check for same process name
                    proc.SessionId == actualProcess.SessionId) // Check for same session id. Name also appears in other sessions.
                {
                    actualProcess.Dispose();
                    this.Close();
                    return;
                }
            }


            // ActualizaDB and LoadConfigura run before setLanguage and ActInfo, which read
            // MainMod.lingua and MainMod.ipaddress filled by the configuration.
            MainMod.ActualizaDB();
            MainMod.LoadConfigura();
            setLanguage();
            ActInfo();


            // The tray icon starts as the "unknown" image; nothing else in this form changes it.
            notifyIcon1.Icon = ActualizacoesClientFENLARIA.Imagens.unknown;


            // With no server address the matching configuration dialog opens; if the address is
            // still empty after it closes, the application exits. With a language other than PT or
            // EN no dialog opens and start-up continues with the empty address.
            if (MainMod.ipaddress.Length == 0)
            {
                if (MainMod.lingua == "PT")
                {
                    formConfigura dlgConfigura = new formConfigura();
                    dlgConfigura.ShowDialog();
                    if (MainMod.ipaddress.Length == 0)
                    {
                        this.Close();
                        return;
                    }
                }
                else if (MainMod.lingua == "EN")
                {
                    formConfigura_EN dlgConfigura = new formConfigura_EN();
                    dlgConfigura.ShowDialog();
                    if (MainMod.ipaddress.Length == 0)
                    {
                        this.Close();
                        return;
                    }
                }
                setLanguage();
                ActInfo();
            }
            // The share is mapped before listening so that commands arriving at once can already
            // reach files on the server.
            StartNetUse();
            StartTCPServer();
            // Setting Minimized fires formMenu_Resize, which hides the form; under Mono it also
            // withdraws the window from the window manager.
            this.Visible = false;
            WindowState = FormWindowState.Minimized;
            

        }

        /// <summary>
        /// Runs on the form's thread because SynchronizingObject is the form. It shuts the
        /// listener, starts the file GETFIA copied, and on success records it, starts the launcher
        /// and closes this client.
        /// </summary>
        private void timerActualizaWActualizacoes_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // Stopped first so the timer fires only once for each GETFIA, even though Elapsed
            // shows a message box on failure.
            timerActualizaWActualizacoes.Stop();
            try
            {
                // The listener is stopped and disposed before the new program starts, so the local
                // port is released for whatever runs next.
                ipServer.Listening = false;
                ipServer.Shutdown();
                ipServer.Dispose();

                // The file is run from MainMod.PathLocalFilesTemp, where Copia.exe put it, e.g.
                // temp folder "C:\Tmp" and m_file "setup.exe" give "C:\Tmp\setup.exe", with the
                // command line GETFIA received.
                Process pp = new Process();
                pp.StartInfo.FileName = string.Format("{0}\\{1}",MainMod.PathLocalFilesTemp,m_file);
                pp.StartInfo.Arguments = m_cmdline;
                pp.StartInfo.UseShellExecute = false;
                // UseShellExecute must be false for ProcessStartInfo to accept UserName, Domain
                // and Password, which are set below.
                pp.StartInfo.LoadUserProfile = true;

                // With a configured user the program runs under that account; the password is
                // copied one character at a time into a SecureString, the type StartInfo.Password
                // takes.
                if (MainMod.uid.Trim().Length > 0)
                {
                    pp.StartInfo.Domain = MainMod.domain;
                    pp.StartInfo.UserName = MainMod.uid;
                    System.Security.SecureString ssPwd = new System.Security.SecureString();
                    foreach (char c in MainMod.pwd)
                    {
                        ssPwd.AppendChar(c);
                    }
                    pp.StartInfo.Password = ssPwd;
                }
                MainMod.WriteLog(string.Format("start  {0} ", pp.StartInfo.FileName), "",false);
                // Follow-up work happens only when Start reports a new process: the run is
                // recorded in the support database under this machine's name, then
                // ActualizacoesClientLaunch.exe is started.
                if (pp.Start())
                {
                    MainMod.UpdateSuporteDB(pp.StartInfo.FileName, Environment.MachineName);
           
                    // The launcher is taken from this application's own folder and started through
                    // the shell under the current user, with no arguments.
                    pp = new Process();
                    pp.StartInfo.FileName = string.Format("{0}\\{1}", Application.StartupPath, "ActualizacoesClientLaunch.exe");
                    pp.StartInfo.Arguments = "";
                    pp.StartInfo.UseShellExecute = true;
                    pp.StartInfo.LoadUserProfile = false;
                    pp.Start();
                    // Closing the main form ends Application.Run, so this client exits after
                    // handing over to the launcher.
                    this.Close();
                }
           }
            catch (Exception ex)
            {
                Efun.MsgBox(ex.Message, "(Exec.WActualizacoes)", "error");
            }
        }

        /// <summary>
        /// Each received block is treated as one command of the form "PREFIX:field;field;..."; the
        /// prefix is matched case-insensitively and the fields are separated by ';'.
        /// </summary>
        private void ipServer_OnDataIn(object sender, nsoftware.IPWorks.IpdaemonDataInEventArgs e)
        {
            int length = e.TextB.Length;
            // Bytes are decoded with the system's default ANSI code page, so the sender must use
            // the same encoding for non-ASCII paths.
            string sComando = System.Text.Encoding.Default.GetString(e.TextB, 0, length);
            MainMod.WriteLog(string.Format("s_comando={0} ", sComando), "", false);
            // Anything shorter than the seven-character prefix is logged and ignored; an unknown
            // prefix falls through every branch and gets no reply.
            if (length > 0 && sComando.Length >= 7)
            {
                #region GetFil
                // GETFIL:file;folder[;cmdline] copies the file into the folder, then runs it from
                // there through the shell; e.g. "GETFIL:setup.exe;C:\App;-x" runs C:\App\setup.exe
                // with "-x". The third field is optional.
                if (sComando.ToUpper().Substring(0,7) == "GETFIL:")
                {
                    string[] campos = sComando.Substring(7).Split(';');
                    string filename = campos[0];
                    string appdir = campos[1];
                    string cmdline = "";
                    if (campos.Length == 3) cmdline = campos[2];
                    
                    // Copia.exe receives seven values joined by '*': file, source folder, server
                    // address, port, share user, share password and share domain.
                    string cmd_copia = "{0}*{1}*{2}*{3}*{4}*{5}*{6}";
                    string cmd_params = string.Format(cmd_copia, filename, appdir, MainMod.ipaddress, MainMod.port, MainMod.uid_share, MainMod.pwd_share, MainMod.domain_share);

                    Process pp = new Process();
                    pp.StartInfo.FileName = "Copia.exe";
                    pp.StartInfo.Arguments = cmd_params;
                    pp.StartInfo.UseShellExecute = false;
                    pp.StartInfo.LoadUserProfile = true;

                    if (MainMod.uid.Trim().Length > 0)
                    {
                        pp.StartInfo.Domain = MainMod.domain;
                        pp.StartInfo.UserName = MainMod.uid;
                        System.Security.SecureString ssPwd = new System.Security.SecureString();
                        foreach (char c in MainMod.pwd)
                        {
                            ssPwd.AppendChar(c);
                        }
                        pp.StartInfo.Password = ssPwd;
                    }
                    MainMod.WriteLog(string.Format("starting copia {0} ", filename), "", false);
                    pp.Start();
                    // The copy is waited for so the program started next already exists in the
                    // target folder.
                    pp.WaitForExit();
                    pp.Dispose();
                    MainMod.WriteLog(string.Format("end starting copia {0} ", filename), "", false);
                   
                    // The file is started from the target folder by its bare name, with that
                    // folder as working directory.
                    pp = new Process();
                    pp.StartInfo.WorkingDirectory = appdir;
                    pp.StartInfo.FileName = Path.Combine(appdir, Path.GetFileName(filename));
                    pp.StartInfo.Arguments = cmdline;
                    pp.StartInfo.UseShellExecute = true;
                    MainMod.WriteLog(string.Format("starting exe {0} ", filename), "", false);
                    pp.Start();
                    MainMod.WriteLog(string.Format("end starting exe {0} ", filename), "", false);
                    pp.Dispose();
                }
                #endregion GetFil
                #region GETSUP
                // GETSUP:name;second checks the named file on the server's updates share and
                // replies with its details only if MainMod.ExisteSuporte accepts it with both
                // fields and the file's date and time.
                if (sComando.ToUpper().Substring(0, 7) == "GETSUP:")
                {
                    string[] campos = sComando.Substring(7).Split(';');
                    string file = string.Format(@"\\{0}\JALRIDOR_ActualizacoesServer\{1}",MainMod.ipaddress,  campos[0]);
                    MainMod.WriteLog(string.Format("starting GETSUP {0} ", file), "", false);
                    FicheiroInformacao InfoSupFile = new FicheiroInformacao();

                    if (System.IO.File.Exists(file))
                    {
                        MainMod.WriteLog(string.Format("GETSUP {0} ficheiro existe ", file), "", false);
                        FileVersionInfo fvi = FileVersionInfo.GetVersionInfo(file);
                        System.IO.FileInfo fi = new System.IO.FileInfo(file);
                        string filever = String.Format("{0}.{1}.{2}", fvi.FileMajorPart, fvi.FileMinorPart, fvi.FilePrivatePart);
                        string filedate = fi.LastWriteTime.ToString("yyyy-MM-dd");
                        string filetime = fi.LastWriteTime.ToString("HH:mm:ss");
                        // Status 1 carries date, size, version and name; status -1 carries only a
                        // message in the configured language, both for a refused file and for a
                        // missing one.
                        if (MainMod.ExisteSuporte(campos[0], campos[1], filedate, filetime))
                        {
                            InfoSupFile.status = 1;
                            InfoSupFile.data = fi.LastWriteTime;
                            InfoSupFile.size = fi.Length;
                            InfoSupFile.ver = filever;
                            InfoSupFile.name = fi.Name;
                        }
                        else
                        {
                            InfoSupFile.status = -1;
                            if (MainMod.lingua == "PT")
                            {
                                InfoSupFile.exceptionerror = "Não existe Actualização";
                            }
                            else if (MainMod.lingua == "EN")
                            {
                                InfoSupFile.exceptionerror = "No Update Available";
                            }
                        }

                    }
                    else
                    {
                        MainMod.WriteLog(string.Format("GETSUP {0} ficheiro não existe ", file), "", false);
                        InfoSupFile.status = -1;
                        if (MainMod.lingua == "PT")
                        {
                            InfoSupFile.exceptionerror = "Ficheiro Inexistente!";
                        }
                        else if (MainMod.lingua == "EN")
                        {
                            InfoSupFile.exceptionerror = "File not Found!";
                        }
                    }
                    // The reply is the XML serialization of FicheiroInformacao, sent as raw bytes
                    // on the connection that sent the command.
                    XmlSerializer xmls = new XmlSerializer(typeof(FicheiroInformacao));
                    MemoryStream objmem = new MemoryStream();
                    xmls.Serialize(objmem, InfoSupFile);
                    try
                    {

                        // A failed send is swallowed: the client simply gets no reply, and the
                        // stream is still closed below.
                        ipServer.Send(e.ConnectionId, objmem.ToArray());
                    }
                    catch
                    {
                    }
                    objmem.Close();
                    objmem.Dispose();
                    MainMod.WriteLog(string.Format("end GETSUP {0} ", file), "", false);
                }
                #endregion GETSUP
                #region GETFIS (Versao Actualizacoes 7.8.47)
                // GETFIS:file;source;target;folder;cmdline copies the file, runs the copied file
                // from the temp folder and waits for it, records it, then starts folder\target
                // through the shell. All five fields are required.
                if (sComando.ToUpper().Substring(0, 7) == "GETFIS:")
                {
                    MainMod.WriteLog("start GETFIS  ", "", false);
                    string[] campos = sComando.Substring(7).Split(';');
                    string filename = campos[0];
                    string origem = campos[1];
                    string destino = campos[2];
                    string pasta = campos[3];
              
                    string cmdline = campos[4];
                    
                    string cmd_copia = "{0}*{1}*{2}*{3}*{4}*{5}*{6}";
                    string cmd_params = string.Format(cmd_copia, filename, origem, MainMod.ipaddress, MainMod.port, MainMod.uid_share, MainMod.pwd_share, MainMod.domain_share);

                    Process pp = new Process();
                    pp.StartInfo.FileName = "Copia.exe";
                    pp.StartInfo.Arguments = cmd_params;
                    pp.StartInfo.UseShellExecute = false;
                    pp.StartInfo.LoadUserProfile = true;

                    if (MainMod.uid.Trim().Length > 0)
                    {
                        pp.StartInfo.Domain = MainMod.domain;
                        pp.StartInfo.UserName = MainMod.uid;
                        System.Security.SecureString ssPwd = new System.Security.SecureString();
                        foreach (char c in MainMod.pwd)
                        {
                            ssPwd.AppendChar(c);
                        }
                        pp.StartInfo.Password = ssPwd;
                    }
                    MainMod.WriteLog(string.Format("starting copia {0} ", filename), "", false);
                    // The copy runs outside the try below, so a failure to start Copia.exe is not
                    // turned into the WSuporte message box.
                    pp.Start();
                    pp.WaitForExit();
                    MainMod.WriteLog(string.Format("end copia {0} ", filename), "", false);

                    // Steps after the copy report any exception in a message box titled
                    // "(Exec.WSuporte)" and stop there.
                    try
                    {
                        pp = new Process();
                        pp.StartInfo.FileName = string.Format("{0}\\{1}", MainMod.PathLocalFilesTemp, Path.GetFileName(filename));
                        pp.StartInfo.Arguments = cmdline;
                        pp.StartInfo.UseShellExecute = false;
                        pp.StartInfo.LoadUserProfile = true;

                        if (MainMod.uid.Trim().Length > 0)
                        {
                            pp.StartInfo.Domain = MainMod.domain;
                            pp.StartInfo.UserName = MainMod.uid;
                            System.Security.SecureString ssPwd = new System.Security.SecureString();
                            foreach (char c in MainMod.pwd)
                            {
                                ssPwd.AppendChar(c);
                            }
                            pp.StartInfo.Password = ssPwd;
                        }
                        MainMod.WriteLog(string.Format("starting  {0} ", pp.StartInfo.FileName), "", false);
                        pp.Start();
                        pp.WaitForExit();
                        MainMod.WriteLog(string.Format("end  {0} ", pp.StartInfo.FileName), "", false);

                        // The run is recorded only after the copied program has exited, using its
                        // full temp path and this machine's name.
                        MainMod.UpdateSuporteDB(pp.StartInfo.FileName, Environment.MachineName);

                        // The final program is started through the shell with the same command
                        // line as the copied one, after the copied one has finished.
                        pp = new Process();
                        pp.StartInfo.WorkingDirectory = pasta;
                        pp.StartInfo.FileName = Path.Combine(pasta, destino);
                        pp.StartInfo.Arguments = cmdline;
                        pp.StartInfo.UseShellExecute = true;
                        MainMod.WriteLog(string.Format("starting  {0} ", destino), "", false);
                        pp.Start();
                        MainMod.WriteLog(string.Format("end  {0} ", destino), "", false);
                    }
                    catch (Exception ex)
                    { 
                        Efun.MsgBox(ex.Message, "(Exec.WSuporte)", "error");
                    }

                }
                #endregion GetFis
                #region GETFIA:
                // GETFIA: takes the same five fields as GETFIS, but after the copy it does not run
                // anything itself; it hands the file name and command line to the timer handler.
                if (sComando.ToUpper().Substring(0, 7) == "GETFIA:")
                {
                    MainMod.WriteLog("start GETFIA  ", "", false);
                    string[] campos = sComando.Substring(7).Split(';');
                    string filename = campos[0];
                    string origem = campos[1];
                    string destino = campos[2];
                    string pasta = campos[3];
                    string cmdline = campos[4];
                    // Only the file name part is kept, because the timer handler rebuilds the path
                    // under MainMod.PathLocalFilesTemp.
                    m_file = Path.GetFileName(filename);
                    m_cmdline = cmdline;
                    

                    string cmd_copia = "{0}*{1}*{2}*{3}*{4}*{5}*{6}";
                    string cmd_params = string.Format(cmd_copia, filename, origem, MainMod.ipaddress, MainMod.port, MainMod.uid_share, MainMod.pwd_share, MainMod.domain_share);

                    Process pp = new Process();
                    pp.StartInfo.FileName = "Copia.exe";
                    pp.StartInfo.Arguments = cmd_params;
                    pp.StartInfo.UseShellExecute = false;
                    pp.StartInfo.LoadUserProfile = true;

                    if (MainMod.uid.Trim().Length > 0)
                    {
                        pp.StartInfo.Domain = MainMod.domain;
                        pp.StartInfo.UserName = MainMod.uid;
                        System.Security.SecureString ssPwd = new System.Security.SecureString();
                        foreach (char c in MainMod.pwd)
                        {
                            ssPwd.AppendChar(c);
                        }
                        pp.StartInfo.Password = ssPwd;
                    }
                    MainMod.WriteLog(string.Format("start copia {0} ", filename), "", false);
                    pp.Start();
                    pp.WaitForExit();
                    MainMod.WriteLog(string.Format("end copia {0} ", filename), "", false);

                  
                    // Starting the timer instead of running the file here lets this handler return
                    // first; the timer handler shuts down the listener and closes this client two
                    // seconds later.
                    timerActualizaWActualizacoes.Start();
                }
           #endregion GETFIA
                #region GetVer

                // GETVER:file;machine replies with the server's listed version and date for
                // file.exe, plus flags saying whether wsuporte.exe and wactualizacoes.exe on the
                // server are newer than this machine last recorded.
                if (sComando.ToUpper().Substring(0, 7) == "GETVER:")
                {
                    try
                    {
                        string[] campos = sComando.Substring(7).Split(';');
                        string filename = System.IO.Path.GetFileNameWithoutExtension(campos[0]);
                        string machinename = campos[1];
                        FicheiroInformacao fileinformation = new FicheiroInformacao();

                        DataTable myDt;
                        // The version list is an XML file read from the updates share into a
                        // DataSet; its first table holds rows with filename, filever and filedate.
                        String path_listaver = string.Format(@"\\{0}\JALRIDOR_ActualizacoesServer\ListaVersoesJALRIDOR.xml", MainMod.ipaddress);


                        DataSet myDataSet = new DataSet();
                        myDataSet.ReadXml(path_listaver);
                        myDt = myDataSet.Tables[0];

                        DataRow[] mySelect;
                        // Single quotes are doubled so a name containing a quote still forms a
                        // valid DataTable filter string; the extension from the command is
                        // replaced by ".exe".
                        mySelect = myDt.Select(String.Format("filename='{0}.exe'", filename.Replace("'", "''")));

                        if (mySelect.Length > 0)
                        {
                            fileinformation.name = filename;
                            fileinformation.status = 1;
                            string version_original = mySelect[0]["filever"].ToString();

                            // The version needs at least three dot-separated parts; they are
                            // joined with a "0" after the first, e.g. "2.3.15" becomes "20315".
                            // Fewer parts throw and lead to the error reply below.
                            string[] parts = version_original.Split('.');
                            StringBuilder sb = new StringBuilder();
                            sb.Append(parts[0]);
                            sb.Append("0");
                            sb.Append(parts[1]);
                            sb.Append(parts[2]);

                            fileinformation.ver = sb.ToString();
                            fileinformation.data = Convert.ToDateTime(mySelect[0]["filedate"]);
                        }
                        else
                        {
                            fileinformation.status = -1;
                            if (MainMod.lingua == "PT")
                            {
                                fileinformation.exceptionerror = "Ficheiro Inexistente!";
                            }
                            else if (MainMod.lingua == "EN")
                            {
                                fileinformation.exceptionerror = "File not Found!";
                            }
                        }
                        // A missing row for wsuporte.exe or wactualizacoes.exe leaves that flag at
                        // its default; a present row sets it to 1 when checkdatas says the server
                        // copy is newer for this machine, else 0.
                        mySelect = myDt.Select("filename='wsuporte.exe'");

                        if (mySelect.Length > 0)
                        {
                            DateTime data = Convert.ToDateTime(mySelect[0]["filedate"]);
                            if (checkdatas("wsuporte.exe", data.ToString("yyyy-MM-dd"), data.ToString("HH:mm"), machinename))
                            {
                                fileinformation.suporte = 1;
                            }
                            else
                            {
                                fileinformation.suporte = 0;
                            }
                        }
                        mySelect = myDt.Select("filename='wactualizacoes.exe'");

                        if (mySelect.Length > 0)
                        {
                            DateTime data = Convert.ToDateTime(mySelect[0]["filedate"]);
                            if (checkdatas("wactualizacoes.exe", data.ToString("yyyy-MM-dd"), data.ToString("HH:mm"), machinename))
                            {
                                fileinformation.wactualizacoes = 1;
                            }
                            else
                            {
                                fileinformation.wactualizacoes = 0;
                            }
                        }
                        myDt.Dispose();


                        XmlSerializer xmls = new XmlSerializer(typeof(FicheiroInformacao));
                        MemoryStream objmem = new MemoryStream();
                        xmls.Serialize(objmem, fileinformation);

                        try
                        {
                            ipServer.Send(e.ConnectionId, objmem.ToArray());
                        }
                        catch
                        {
                        }
                        objmem.Close();
                        objmem.Dispose();

                    }
                    catch (Exception ex)
                    {
                        // Any failure, such as an unreachable share or missing columns, still gets
                        // a reply: status -1, both flags 0 and the exception message, which is
                        // also logged.
                        FicheiroInformacao fileinformationError = new FicheiroInformacao();
                        fileinformationError.exceptionerror = ex.Message;
                        fileinformationError.wactualizacoes = 0;
                        fileinformationError.suporte = 0;
                        fileinformationError.status = -1;

                        XmlSerializer xmls = new XmlSerializer(typeof(FicheiroInformacao));
                        MemoryStream objmem = new MemoryStream();
                        xmls.Serialize(objmem, fileinformationError);
                        try
                        {
                            ipServer.Send(e.ConnectionId, objmem.ToArray());
                        }
                        catch
                        {
                        }
                        objmem.Close();
                        objmem.Dispose();

                        MainMod.WriteLog("ERRO GETVER ", ex.Message, false);
                    }
                }
                #endregion GetVer
            }
          
        }

        /// <summary>
        /// Data from a new connection is accepted at once, so OnDataIn can fire without any prior
        /// handshake.
        /// </summary>
        private void ipServer_OnConnected(object sender, nsoftware.IPWorks.IpdaemonConnectedEventArgs e)
        {
            ipServer.Connections[e.ConnectionId].AcceptData = true;
        }

        /// <summary>
        /// Errors, such as the port being in use, are shown in a message box and the client keeps
        /// running without a listener.
        /// </summary>
        private void StartTCPServer()
        {
            try
            {
                ipServer.LocalPort = MainMod.portlocal;
                ipServer.LocalHost = "127.0.0.1";
                ipServer.Listening = true;
            }
            catch (Exception e)
            {
                Efun.MsgBox(e.Message, "StartTCPServer", "error");
            }
        }

        /// <summary>
        /// Only listening is turned off here; the component is not disposed, so StartTCPServer can
        /// turn it on again.
        /// </summary>
        private void StopTCPServer()
        {
            try
            {
                ipServer.Listening = false;
            }
            catch (Exception e)
            {
                Efun.MsgBox(e.Message, "StopTCPServer", "error");
            }
        }

      

        /// <summary>
        /// Stop before the dialog and restart after it, so a changed server, port, share
        /// credentials or language take effect without restarting the program.
        /// </summary>
        private void configuraçõesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The old mapping is removed while MainMod still holds the old address, since
            // StopNetUse builds the share path from it.
            StopNetUse();
            StopTCPServer();
            if (MainMod.lingua == "PT")
            {
                formConfigura dlgConfigura = new formConfigura();
                dlgConfigura.ShowDialog();
                dlgConfigura.Close();
                dlgConfigura.Dispose();
            }
            else if (MainMod.lingua == "EN")
            {
                formConfigura_EN dlgConfigura = new formConfigura_EN();
                dlgConfigura.ShowDialog();
                dlgConfigura.Close();
                dlgConfigura.Dispose();
            }
            ActInfo();
            setLanguage();
            StartNetUse();
            StartTCPServer();
        }

        /// <summary>
        /// Places the form near the top right of the primary screen, e.g. screen width 1920 and
        /// form width 220 give Left 1580, Top 30.
        /// </summary>
        void positionform()
        {
            System.Drawing.Rectangle r = System.Windows.Forms.Screen.PrimaryScreen.Bounds;
            this.Top = 30;
            // Uses the primary screen's Right edge, so on multi-monitor setups the form always
            // opens on the primary screen.
            this.Left = r.Right - this.Width - 120;
            

        }
        /// <summary>
        /// The status label shows the configured server address; with a language other than PT or
        /// EN it is cleared.
        /// </summary>
        void ActInfo()
        {
            String strInfo = "";
            if (MainMod.lingua == "PT")
            {
                strInfo = String.Format("Ligado a - {0}", MainMod.ipaddress);
            }
            else if (MainMod.lingua == "EN")
            {
                strInfo =String.Format("Connected to - {0}",MainMod.ipaddress);
            }

            lblInfo.Text = strInfo;

        }

        private void timerPedidos_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {

        }

        /// <summary>
        /// Returns true when the server's file is newer than the latest record for this machine and
        /// file in the local suporte table, or when there is no record; the caller treats true as
        /// "download needed".
        /// </summary>
        bool checkdatas(string name, string data, string hora, string machinename)
        {
            bool fazdownload = false;
            System.Data.SqlServerCe.SqlCeConnection mySqlCeConnection = new System.Data.SqlServerCe.SqlCeConnection(MainMod.get_connLocal());
            mySqlCeConnection.Open();
            // Sorting by data+hora descending puts the latest record first, and only that row is
            // read.
            string strQuery = "Select data,hora from suporte Where machinename=@machinename and filename=@filename Order By data+hora desc ";
            System.Data.SqlServerCe.SqlCeCommand mySqlCeCommand = new System.Data.SqlServerCe.SqlCeCommand(strQuery, mySqlCeConnection);
            mySqlCeCommand.Parameters.AddWithValue("@machinename", machinename);
            mySqlCeCommand.Parameters.AddWithValue("@filename", name);
            System.Data.SqlServerCe.SqlCeDataReader myReader = mySqlCeCommand.ExecuteReader();
            if (myReader.Read())
            {
                string data_sql = myReader["data"].ToString().Trim();
                string hora_sql = myReader["hora"].ToString().Trim();

                string data_in = string.Format("{0}{1}", data, hora);
                string data_sql_in = string.Format("{0}{1}", data_sql, hora_sql);
                // Date and time are compared as concatenated strings, e.g. "yyyy-MM-dd" + "HH:mm",
                // so this relies on both sides using the same fixed-width formats; a result of -1
                // means the stored record is earlier.
                int nRel = String.Compare(data_sql_in, data_in);
                if (nRel == -1)
                {
                    fazdownload = true;
                }
            }
            else
            {
                // No record for this machine and file means it has never been recorded, so it
                // counts as needing the download.
                fazdownload = true;
            }
            myReader.Close();
            myReader.Dispose();
            mySqlCeConnection.Close();
            mySqlCeConnection.Dispose();

            return fazdownload;

        }

        /// <summary>
        /// Maps the server's updates share with "net use" using the share credentials; with no
        /// share user nothing is mapped and the current login is used.
        /// </summary>
        void StartNetUse()
        {
            if (MainMod.uid_share.Length == 0)
                return;
            Process osCMD;
            osCMD = new Process();
            osCMD.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
            osCMD.StartInfo.FileName = "net";
            if (MainMod.domain_share.Length > 0)
            {
                osCMD.StartInfo.Arguments = string.Format("use \\\\{0}\\JALRIDOR_ActualizacoesServer {1} /user:{2}\\{3}", MainMod.ipaddress, MainMod.pwd_share, MainMod.domain_share, MainMod.uid_share);
            }
            else
            {
                osCMD.StartInfo.Arguments = string.Format("use \\\\{0}\\JALRIDOR_ActualizacoesServer {1} /user:{2}", MainMod.ipaddress, MainMod.pwd_share, MainMod.uid_share);
            }
            osCMD.Start();

        }

        /// <summary>
        /// Removes the mapping to the share on MainMod.ipaddress; like StartNetUse it is skipped
        /// when no share user is configured and is not waited for.
        /// </summary>
        void StopNetUse()
        {
            if (MainMod.uid_share.Length == 0)
                return;
            Process osCMD;
            osCMD = new Process();
            osCMD.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
            osCMD.StartInfo.FileName = "net";
            osCMD.StartInfo.Arguments = string.Format("use \\\\{0}\\JALRIDOR_ActualizacoesServer /delete", MainMod.ipaddress);
            osCMD.Start();
        }

        private void timerRefreshSocket_Tick(object sender, EventArgs e)
        {
          
        }

        private void contextMenuStrip1_Opening(object sender, CancelEventArgs e)
        {
        }

     

    }
}
