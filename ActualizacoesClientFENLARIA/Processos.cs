using System;
using System.Diagnostics;
using System.IO;

namespace ActualizacoesClientFENLARIA
{
    // Shared with ActualizacoesClientLaunch, which looks for a running client the same way.
    static class Processos
    {
        // The name of the program a process runs, which ProcessName gives on Windows. Mono names
        // every mono process but the calling one after mono-sgen; for those it is the first .exe
        // on the process's command line. A process that has ended has no name.
        internal static string NomePrograma(Process proc)
        {
            try
            {
                string nome = proc.ProcessName;
                if (nome.StartsWith("mono", StringComparison.Ordinal))
                {
                    foreach (string arg in File.ReadAllText(string.Format("/proc/{0}/cmdline", proc.Id)).Split('\0'))
                    {
                        if (arg.EndsWith(".exe", StringComparison.OrdinalIgnoreCase)) return Path.GetFileNameWithoutExtension(arg);
                    }
                }
                return nome;
            }
            catch (SystemException)
            {
                return "";
            }
        }
    }
}
