/*
 * Fetches update metadata and update files from a server over TCP. Each method turns a host string
 * into an address, connects, and sends a text command ("GETINF:" or "GETFIL:") followed by the
 * file name. GetFileInfo parses the reply as XML into a FicheiroInformacao and reports failures in
 * its status and exceptionerror fields. GetFile streams the reply into a file under a given folder
 * and returns a status code. Each call opens and closes its own socket, and the two methods share
 * no state.
 */
using System;
using System.Text;
using System.Net;
using System.Net.Sockets;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace Client
{
    static class ActualizacoesClient
    {
        internal static FicheiroInformacao GetFileInfo(string ipaddress, int port, string filename)
        {
            FicheiroInformacao f = new FicheiroInformacao();

            IPAddress endereco;
            try
            {
                // A literal IPv4 or IPv6 address is used as is. Any other string falls through to
                // a DNS lookup.
                endereco = IPAddress.Parse(ipaddress);
            }
            catch (Exception)
            {
                try
                {
                    IPHostEntry iphe = Dns.GetHostEntry(ipaddress);
                    // Only the first resolved address is tried. An empty address list throws here
                    // and is reported as -3.
                    endereco = iphe.AddressList[0];
                }
                catch (Exception e)
                {
                    f.status = -3;
                    f.exceptionerror = e.Message;
                    return f;
                }
            }

            Socket socket = new Socket(endereco.AddressFamily, SocketType.Stream, ProtocolType.IP);
            
            try
            {
                socket.Connect(endereco, port);
                if (socket.Connected)
                {
                    byte[] buffer = Encoding.Default.GetBytes("GETINF:" + filename);
                    socket.Send(buffer);
                    // The reply is read with a single Receive call, so the XML parsed is exactly
                    // the bytes that call returned.
                    byte[] resposta = new byte[socket.ReceiveBufferSize];
                    int receivedbytes = socket.Receive(resposta);

                    XmlSerializer ser = new XmlSerializer(typeof(FicheiroInformacao));
                    XmlDocument doc = new XmlDocument();
                    // With no resolver set, LoadXml does not fetch any external DTD or entity
                    // referenced by the reply.
                    doc.XmlResolver = null;
                    doc.LoadXml(Encoding.Default.GetString(resposta, 0, receivedbytes));
                    XmlNodeReader reader = new XmlNodeReader(doc.DocumentElement);

                    // This replaces the whole object, so on success status and the other fields
                    // come from the server's XML.
                    f = (FicheiroInformacao)ser.Deserialize(reader);
                    reader.Close();

                    socket.Disconnect(false);
                }
                socket.Close();
            }
            catch (Exception e)
            {
                if (socket.Connected)
                {
                    socket.Disconnect(false);
                }
                socket.Close();
                // Any failure after resolution, including malformed XML, is reported as -2 with
                // the exception text.
                f.status = -2;
                f.exceptionerror = e.Message;
            }
            return f;
        }

        internal static int GetFile(string ipaddress, int port, string filename, string folder, ref string exceptionmessage)
        {
            // The status stays 0 only when Connect returns without the socket reporting itself
            // connected.
            int status = 0;

            IPAddress endereco;
            try
            {
                endereco = IPAddress.Parse(ipaddress);
            }
            catch (Exception)
            {
                try
                {
                    IPHostEntry iphe = Dns.GetHostEntry(ipaddress);
                    endereco = iphe.AddressList[0];
                }
                catch (Exception e)
                {
                    exceptionmessage = e.Message;
                    status = -2;
                    return status;
                }
            }

            Socket socket = new Socket(endereco.AddressFamily, SocketType.Stream, ProtocolType.IP);
            try
            {
                socket.Connect(endereco, port);
                if (socket.Connected)
                {
                    string fullname = String.Format("{0}\\{1}", folder, filename);
                    // The trailing separator makes a prefix match stop at a folder boundary. For
                    // example, with folder "C:\dl", the base "C:\dl\" does not match
                    // "C:\dlx\a.exe".
                    string basePath = Path.GetFullPath(folder + "\\");
                    if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString()))
                    {
                        basePath += Path.DirectorySeparatorChar;
                    }
                    string fullPath = Path.GetFullPath(fullname);
                    // This rejects names that escape the folder or name the folder itself.
                    // "..\x.exe" gives "C:\x.exe", and an empty name gives "C:\dl\", whose length
                    // is not greater than the base. Both throw, and the method returns -1.
                    if (fullPath.Length <= basePath.Length || !fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase))
                    {
                        throw new IOException("Invalid file name: " + filename);
                    }

                    byte[] buffer = Encoding.Default.GetBytes("GETFIL:" + filename);
                    socket.Send(buffer);

                    int receivedbytes = 0;
                    byte[] received = new byte[socket.ReceiveBufferSize];
                    // FileMode.Create overwrites any existing file at that path.
                    FileStream ficheiro = new FileStream(fullPath, FileMode.Create);
                    // The loop writes until Receive returns 0, which happens when the server
                    // closes the connection, so the file length is whatever the server sends
                    // before closing.
                    while ((receivedbytes = socket.Receive(received)) > 0)
                    {
                        ficheiro.Write(received, 0, receivedbytes);
                    }

                    ficheiro.Close();

                    socket.Disconnect(false);
                    socket.Close();

                    status = 1;
                }
            }
            catch (Exception e)
            {
                exceptionmessage = e.Message;
                status = -1; //EXCEPTION
                if (socket.Connected)
                {
                    socket.Disconnect(false);
                }
                socket.Close();
            }
            return status;
        }

    }
}
