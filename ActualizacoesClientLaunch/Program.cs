using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using ActualizacoesClientFENLARIA;

namespace ActualizacoesClientLaunch
{
    // Started by the client after its self-update installer: waits until no client is left
    // running, then starts the client again from this program's folder.
    static class Program
    {
        static void Main()
        {
            while (Process.GetProcesses().Any(p => Processos.NomePrograma(p) == "ActualizacoesClientFENLARIA"))
            {
                Thread.Sleep(500);
            }
            // The client names this program with a backslash before its file name; GetFullPath
            // turns that into the real folder.
            string pasta = Path.GetDirectoryName(Path.GetFullPath(typeof(Program).Assembly.Location));
            ProcessStartInfo info = new ProcessStartInfo(Path.Combine(pasta, "ActualizacoesClientFENLARIA.exe"));
            info.WorkingDirectory = pasta;
            Process.Start(info);
        }
    }
}
