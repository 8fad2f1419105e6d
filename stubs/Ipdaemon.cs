// Stand-in for nsoftware IPWorks' Ipdaemon component (served by no registry): the members the
// client calls, over TcpListener. OnConnected and OnDataIn are raised on the thread of the
// InvokeThrough control.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;

namespace nsoftware.IPWorks
{
    public class IpdaemonConnectedEventArgs : EventArgs
    {
        public IpdaemonConnectedEventArgs(int connectionId)
        {
            ConnectionId = connectionId;
        }

        public int ConnectionId { get; private set; }
    }

    public class IpdaemonDataInEventArgs : EventArgs
    {
        public IpdaemonDataInEventArgs(int connectionId, byte[] textB)
        {
            ConnectionId = connectionId;
            TextB = textB;
        }

        public int ConnectionId { get; private set; }
        public byte[] TextB { get; private set; }
    }

    public class IpdaemonConnection
    {
        internal TcpClient client;

        /// <summary>
        /// AcceptData starts false in this stub, so a connection raises no OnDataIn until it is set
        /// to true; IPWorks' Ipdaemon starts it as true.
        /// </summary>
        public bool AcceptData { get; set; }
    }

    public class Ipdaemon : Component
    {
        public delegate void OnConnectedHandler(object sender, IpdaemonConnectedEventArgs e);
        public delegate void OnDataInHandler(object sender, IpdaemonDataInEventArgs e);

        public event OnConnectedHandler OnConnected;
        public event OnDataInHandler OnDataIn;

        private TcpListener listener;
        private int lastId;
        private readonly Dictionary<int, IpdaemonConnection> connections = new Dictionary<int, IpdaemonConnection>();

        public Ipdaemon(IContainer container)
        {
            container.Add(this);
        }

        public Control InvokeThrough { get; set; }
        public string LocalHost { get; set; }
        public int LocalPort { get; set; }

        public Dictionary<int, IpdaemonConnection> Connections
        {
            get { lock (connections) return new Dictionary<int, IpdaemonConnection>(connections); }
        }

        public bool Listening
        {
            get { return listener != null; }
            set
            {
                if (value == Listening) return;
                if (value)
                {
                    TcpListener l = new TcpListener(IPAddress.Parse(LocalHost ?? "0.0.0.0"), LocalPort);
                    l.Start();
                    listener = l;
                    new Thread(() => Accept(l)) { IsBackground = true }.Start();
                }
                else
                {
                    listener.Stop();
                    listener = null;
                }
            }
        }

        public void Send(int connectionId, byte[] data)
        {
            Connections[connectionId].client.GetStream().Write(data, 0, data.Length);
        }

        public void Shutdown()
        {
            Listening = false;
            lock (connections)
            {
                foreach (IpdaemonConnection c in connections.Values) c.client.Close();
                connections.Clear();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) Shutdown();
            base.Dispose(disposing);
        }

        private void Raise(Action action)
        {
            Control c = InvokeThrough;
            if (c != null && c.IsHandleCreated) c.Invoke(action);
            else action();
        }

        private void Accept(TcpListener l)
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = l.AcceptTcpClient();
                }
                catch (Exception)
                {
                    return;
                }
                IpdaemonConnection connection = new IpdaemonConnection { client = client };
                int id;
                lock (connections)
                {
                    id = ++lastId;
                    connections[id] = connection;
                }
                new Thread(() => Receive(id, connection)) { IsBackground = true }.Start();
            }
        }

        private void Receive(int id, IpdaemonConnection connection)
        {
            byte[] buffer = new byte[connection.client.ReceiveBufferSize];
            try
            {
                Raise(() => { if (OnConnected != null) OnConnected(this, new IpdaemonConnectedEventArgs(id)); });
                int n;
                while ((n = connection.client.GetStream().Read(buffer, 0, buffer.Length)) > 0)
                {
                    // Data that arrives while AcceptData is false is read and dropped in this
                    // stub; IPWorks stops reading the connection instead, so that data comes in
                    // once AcceptData is true again.
                    if (!connection.AcceptData) continue;
                    byte[] data = new byte[n];
                    Array.Copy(buffer, data, n);
                    Raise(() => { if (OnDataIn != null) OnDataIn(this, new IpdaemonDataInEventArgs(id, data)); });
                }
            }
            catch (Exception)
            {
            }
            lock (connections) connections.Remove(id);
            connection.client.Close();
        }
    }
}
