// Stand-in for the updates server (TCP 4443), which can't be had here. It serves one folder:
// `GETINF:name` answers the XML of Client.FicheiroInformacao (status -1 with a message when the
// file is missing) and `GETFIL:name` sends the file's bytes and closes. On start it writes into the
// folder, which also stands for the server's share, the ListaVersoesJALRIDOR.xml that GETVER reads.
// Usage: mono UpdatesServer.exe <folder> [port]
using System;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Xml.Serialization;
using Client;

namespace UpdatesServer
{
    static class Program
    {
        const string Lista = "ListaVersoesJALRIDOR.xml";

        static void Main(string[] args)
        {
            string folder = Path.GetFullPath(args[0]);
            int port = args.Length > 1 ? int.Parse(args[1]) : 4443;
            EscreveLista(folder);
            // On both loopback addresses, as a server whose name resolves to either.
            TcpListener listener6 = new TcpListener(IPAddress.IPv6Loopback, port);
            listener6.Start();
            new Thread(() => Escuta(listener6, folder)) { IsBackground = true }.Start();
            TcpListener listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Console.WriteLine("Serving {0} on port {1}", folder, port);
            Escuta(listener, folder);
        }

        static void Escuta(TcpListener listener, string folder)
        {
            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                ThreadPool.QueueUserWorkItem(_ => Atende(client, folder));
            }
        }

        static FicheiroInformacao Info(string file)
        {
            FicheiroInformacao info = new FicheiroInformacao();
            if (!File.Exists(file))
            {
                info.status = -1;
                info.exceptionerror = "File not found: " + Path.GetFileName(file);
                return info;
            }
            FileVersionInfo fvi = FileVersionInfo.GetVersionInfo(file);
            FileInfo fi = new FileInfo(file);
            info.status = 1;
            info.name = fi.Name;
            info.ver = string.Format("{0}.{1}.{2}", fvi.FileMajorPart, fvi.FileMinorPart, fvi.FilePrivatePart);
            info.size = fi.Length;
            info.data = fi.LastWriteTime;
            return info;
        }

        static void EscreveLista(string folder)
        {
            DataTable tabela = new DataTable("Ficheiro");
            tabela.Columns.Add("filename");
            tabela.Columns.Add("filever");
            tabela.Columns.Add("filedate");
            foreach (string file in Directory.GetFiles(folder))
            {
                if (Path.GetFileName(file) == Lista) continue;
                FicheiroInformacao info = Info(file);
                tabela.Rows.Add(info.name, info.ver, info.data.ToString("yyyy-MM-dd HH:mm:ss"));
            }
            DataSet lista = new DataSet("ListaVersoes");
            lista.Tables.Add(tabela);
            lista.WriteXml(Path.Combine(folder, Lista));
        }

        static void Atende(TcpClient client, string folder)
        {
            using (client)
            {
                NetworkStream stream = client.GetStream();
                byte[] buffer = new byte[4096];
                int n = stream.Read(buffer, 0, buffer.Length);
                string pedido = Encoding.Default.GetString(buffer, 0, n);
                if (pedido.Length < 7) return;
                string file = Path.Combine(folder, Path.GetFileName(pedido.Substring(7).Trim()));
                if (pedido.StartsWith("GETINF:"))
                {
                    MemoryStream xml = new MemoryStream();
                    StreamWriter writer = new StreamWriter(xml, new UTF8Encoding(false));
                    new XmlSerializer(typeof(FicheiroInformacao)).Serialize(writer, Info(file));
                    stream.Write(xml.ToArray(), 0, (int)xml.Length);
                }
                else if (pedido.StartsWith("GETFIL:") && File.Exists(file))
                {
                    using (FileStream f = File.OpenRead(file)) f.CopyTo(stream);
                }
            }
        }
    }
}
