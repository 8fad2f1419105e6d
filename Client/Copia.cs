using System;

namespace Client
{
    //Copia.exe: copia um ficheiro do servidor de actualizações para uma pasta.
    //O argumento é ficheiro*pasta*servidor*porta*utilizadorshare*passwordshare*dominioshare
    static class Copia
    {
        static int Main(string[] args)
        {
            //O sistema pode partir o argumento nos espaços, por isso as partes são juntas de novo
            string[] p = string.Join(" ", args).Split('*');
            string filename = p[0];
            string folder = p[1];
            string server = p[2];
            int port = int.Parse(p[3]);

            FicheiroInformacao info = ActualizacoesClient.GetFileInfo(server, port, filename);
            int status = info.status;
            string message = info.exceptionerror;
            if (status >= 1)
            {
                message = "";
                status = ActualizacoesClient.GetFile(server, port, filename, folder, ref message);
            }
            Console.WriteLine("{0} {1}", status, message);
            return status;
        }
    }
}
