// Stand-in for the game engine's legacy networking and master server (UnityEngine), between copies of
// the game on this machine: TCP on 127.0.0.1, one line per message, handled on the main loop between
// frames. The master server's host list is a file shared by the copies (TANK_HOSTS, by default in the
// temp folder).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class RPC : Attribute { }

    public enum RPCMode { Others, All }

    public enum NetworkConnectionError { NoError, CreateSocketOrThreadFailure, ConnectionFailed, TooManyConnectedPlayers }

    public enum NetworkDisconnection { LostConnection }

    public enum MasterServerEvent { HostListReceived }

    public struct NetworkPlayer
    {
        internal int id;

        internal NetworkPlayer(int id) { this.id = id; }

        public override string ToString() { return id.ToString(); }
    }

    /// <summary>Scene views are numbered in order of creation and belong to the server; a view made
    /// by Network.Instantiate carries its owner in its millions.</summary>
    public struct NetworkViewID
    {
        internal const int PerOwner = 1000000;
        internal int id;

        internal NetworkViewID(int id) { this.id = id; }

        internal int owner { get { return id < PerOwner ? 0 : id / PerOwner - 1; } }
    }

    /// <summary>
    /// Empty in this stub, whereas Unity's carries the sender, the timestamp and the network view.
    /// </summary>
    public struct NetworkMessageInfo { }

    public class HostData
    {
        public string gameName, comment;
        public string[] ip = { "127.0.0.1" };
        public int port, connectedPlayers, playerLimit;
        internal string gameType;
    }

    public class NetworkView : Behaviour
    {
        public NetworkViewID viewID;
        public Component observed;

        public bool isMine { get { return viewID.owner == Network.player.id; } }

        /// <summary>All runs it here at once and on the peer; Others on the peer only.</summary>
        public void RPC(string name, RPCMode mode, params object[] args)
        {
            if (mode == RPCMode.All) Network.Call(this, name, args);
            Network.Send("rpc", viewID.id, name, string.Join("\t", args.Select(Network.Encode)));
        }
    }

    /// <summary>Written by the owner of a view, read by the peer.</summary>
    public class BitStream
    {
        internal readonly List<string> values = new List<string>();
        int next;

        internal BitStream(bool writing) { isWriting = writing; }

        public bool isWriting { get; private set; }

        float Pass(float value)
        {
            if (isWriting) values.Add(value.ToString("R", CultureInfo.InvariantCulture));
            else if (next < values.Count) value = float.Parse(values[next++], CultureInfo.InvariantCulture);
            return value;
        }

        public void Serialize(ref float value) { value = Pass(value); }
        public void Serialize(ref int value) { value = (int)Pass(value); }
        public void Serialize(ref bool value) { value = Pass(value ? 1 : 0) != 0; }
        public void Serialize(ref Vector3 value) { value = new Vector3(Pass(value.x), Pass(value.y), Pass(value.z)); }
        public void Serialize(ref Quaternion value) { value = new Quaternion(Pass(value.x), Pass(value.y), Pass(value.z), Pass(value.w)); }
    }

    public static class Network
    {
        const float SendInterval = 1f / 15;
        internal static int sceneViews;
        static int instantiated;
        static readonly ConcurrentQueue<Action> inbox = new ConcurrentQueue<Action>();
        static TcpListener listener;
        static Peer peer;
        static bool connecting;
        static float lastSend;

        public static bool isServer { get; private set; }
        public static bool isClient { get; private set; }
        public static int maxConnections { get; set; }
        internal static int port { get; private set; }
        internal static int connectedPlayers { get { return peer == null ? 1 : 2; } }

        public static NetworkPlayer player { get { return new NetworkPlayer(isClient ? 1 : 0); } }

        /// <summary>
        /// Always false in this stub, whereas Unity reports whether the machine has a public
        /// address.
        /// </summary>
        public static bool HavePublicAddress() { return false; }

        /// <summary>Listens on 127.0.0.1; a port in use gives CreateSocketOrThreadFailure.</summary>
        public static NetworkConnectionError InitializeServer(int connections, int listenPort, bool useNat)
        {
            // Only the loopback address is listened on and useNat is ignored, whereas Unity
            // listens on the machine's network interfaces.
            var server = new TcpListener(IPAddress.Loopback, listenPort);
            try { server.Start(); }
            catch (SocketException) { return NetworkConnectionError.CreateSocketOrThreadFailure; }
            listener = server;
            isServer = true;
            maxConnections = connections;
            port = listenPort;
            new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        TcpClient client = server.AcceptTcpClient();
                        inbox.Enqueue(() => Accepted(server, client));
                    }
                }
                catch (Exception) { }
            }) { IsBackground = true }.Start();
            inbox.Enqueue(() => Engine.Broadcast("OnServerInitialized"));
            return NetworkConnectionError.NoError;
        }

        static void Accepted(TcpListener server, TcpClient client)
        {
            // At most one client is ever accepted here, whatever maxConnections allows, whereas
            // Unity accepts up to maxConnections clients.
            if (server != listener || peer != null || maxConnections < 1)
            {
                new Peer(client, false).Send("full");
                client.Close();
                return;
            }
            peer = new Peer(client, true);
            peer.Send("welcome");
            MasterServer.Refresh();
        }

        public static NetworkConnectionError Connect(HostData host)
        {
            try
            {
                var client = new TcpClient();
                // host.ip is ignored and the connect blocks here, while Unity connects to the
                // listed address without blocking and reports the result later.
                client.Connect(IPAddress.Loopback, host.port);
                peer = new Peer(client, true);
                connecting = true;
            }
            catch (SocketException)
            {
                inbox.Enqueue(() => Engine.Broadcast("OnFailedToConnect", NetworkConnectionError.ConnectionFailed));
                return NetworkConnectionError.ConnectionFailed;
            }
            return NetworkConnectionError.NoError;
        }

        /// <summary>Closes the connection; the peer hears of it when its socket closes.</summary>
        public static void Disconnect()
        {
            // No callback runs on this side, whereas Unity also calls OnDisconnectedFromServer on
            // the copy that disconnects.
            if (peer != null) peer.Close();
            peer = null;
            connecting = isServer = isClient = false;
            if (listener != null) listener.Stop();
            listener = null;
        }

        internal static void Shutdown()
        {
            MasterServer.UnregisterHost();
            Disconnect();
            Action dropped;
            while (inbox.TryDequeue(out dropped)) { }
        }

        /// <summary>
        /// Does nothing, since this stub buffers no RPCs, whereas Unity removes that player's
        /// buffered RPCs from the server.
        /// </summary>
        public static void RemoveRPCs(NetworkPlayer player) { }

        public static void RemoveRPCs(NetworkViewID viewID) { }

        public static Object Instantiate(Object prefab, Vector3 position, Quaternion rotation, int group)
        {
            int first = (player.id + 1) * NetworkViewID.PerOwner + instantiated + 1;
            GameObject copy = Spawn(prefab.name, position, rotation, first);
            Send("inst", prefab.name, first, Encode(position.x), Encode(position.y), Encode(position.z),
                Encode(rotation.x), Encode(rotation.y), Encode(rotation.z), Encode(rotation.w));
            return copy;
        }

        static GameObject Spawn(string prefabName, Vector3 position, Quaternion rotation, int firstViewID)
        {
            GameObject copy = Object.Instantiate(Engine.FindPrefab(prefabName), position, rotation);
            foreach (var view in Engine.Views(copy)) view.viewID = new NetworkViewID(firstViewID++);
            instantiated = Math.Max(instantiated, firstViewID % NetworkViewID.PerOwner);
            return copy;
        }

        public static void Destroy(GameObject gameObject)
        {
            var view = gameObject.GetComponent<NetworkView>();
            if (view != null) Send("destroy", view.viewID.id);
            Object.Destroy(gameObject);
        }

        public static void Destroy(NetworkViewID viewID)
        {
            var view = Find(viewID.id);
            if (view != null) Destroy(view.gameObject);
        }

        /// <summary>Removes here what that player made with Network.Instantiate.</summary>
        public static void DestroyPlayerObjects(NetworkPlayer owner)
        {
            foreach (var view in Engine.Views(null).Where(v => v.viewID.id >= NetworkViewID.PerOwner && v.viewID.owner == owner.id))
            {
                Object.Destroy(view.gameObject);
            }
        }

        static NetworkView Find(int id)
        {
            return Engine.Views(null).FirstOrDefault(v => v.viewID.id == id);
        }

        internal static void Call(NetworkView view, string name, object[] args)
        {
            foreach (var behaviour in view.gameObject.components.OfType<MonoBehaviour>().ToList())
            {
                var method = Engine.FindMethod(behaviour.GetType(), name);
                if (method != null && method.IsDefined(typeof(RPC), false)) Engine.Send(behaviour, name, args);
            }
        }

        internal static string Encode(object value)
        {
            if (value is bool) return (bool)value ? "b1" : "b0";
            if (value is int) return "i" + value;
            if (value is float) return "f" + ((float)value).ToString("R", CultureInfo.InvariantCulture);
            return "s" + Uri.EscapeDataString(value.ToString());
        }

        static object Decode(string text)
        {
            string rest = text.Substring(1);
            switch (text[0])
            {
                case 'b': return rest == "1";
                case 'i': return int.Parse(rest);
                case 'f': return float.Parse(rest, CultureInfo.InvariantCulture);
                default: return Uri.UnescapeDataString(rest);
            }
        }

        static float Number(string text) { return (float)Decode(text); }

        internal static void Send(params object[] fields)
        {
            if (peer != null && !connecting) peer.Send(string.Join("\t", fields));
        }

        /// <summary>Runs what arrived since the last frame, on the main loop.</summary>
        internal static void Poll()
        {
            Action action;
            while (inbox.TryDequeue(out action)) action();
            MasterServer.Poll();
        }

        static void Receive(Peer from, string line)
        {
            if (from != peer) return;
            string[] parts = line.Split('\t');
            NetworkView view;
            switch (parts[0])
            {
                case "welcome":
                    connecting = false;
                    isClient = true;
                    Engine.Broadcast("OnConnectedToServer");
                    break;
                case "full":
                    Disconnect();
                    Engine.Broadcast("OnFailedToConnect", NetworkConnectionError.TooManyConnectedPlayers);
                    break;
                case "rpc":
                    view = Find(int.Parse(parts[1]));
                    if (view != null) Call(view, parts[2], parts.Skip(3).Where(p => p.Length > 0).Select(Decode).ToArray());
                    break;
                case "inst":
                    Spawn(parts[1], new Vector3(Number(parts[3]), Number(parts[4]), Number(parts[5])),
                        new Quaternion(Number(parts[6]), Number(parts[7]), Number(parts[8]), Number(parts[9])), int.Parse(parts[2]));
                    break;
                case "destroy":
                    view = Find(int.Parse(parts[1]));
                    if (view != null) Object.Destroy(view.gameObject);
                    break;
                case "sync":
                    view = Find(int.Parse(parts[1]));
                    if (view == null || !(view.observed is MonoBehaviour)) break;
                    var stream = new BitStream(false);
                    stream.values.AddRange(parts.Skip(2));
                    Engine.Send((MonoBehaviour)view.observed, "OnSerializeNetworkView", stream, new NetworkMessageInfo());
                    break;
            }
        }

        static void Lost(Peer lost)
        {
            if (lost != peer) return;
            peer = null;
            if (connecting)
            {
                connecting = false;
                Engine.Broadcast("OnFailedToConnect", NetworkConnectionError.ConnectionFailed);
            }
            else if (isServer)
            {
                MasterServer.Refresh();
                Engine.Broadcast("OnPlayerDisconnected", new NetworkPlayer(1));
            }
            else if (isClient)
            {
                isClient = false;
                Engine.Broadcast("OnDisconnectedFromServer", NetworkDisconnection.LostConnection);
            }
        }

        /// <summary>About 15 times a second the owner of each observed view sends its state.</summary>
        internal static void Tick()
        {
            if (peer == null || connecting || Time.realtimeSinceStartup - lastSend < SendInterval) return;
            lastSend = Time.realtimeSinceStartup;
            foreach (var view in Engine.Views(null).Where(v => v.isMine && v.observed is MonoBehaviour && v.gameObject.activeInHierarchy))
            {
                var stream = new BitStream(true);
                Engine.Send((MonoBehaviour)view.observed, "OnSerializeNetworkView", stream, new NetworkMessageInfo());
                if (stream.values.Count > 0) Send("sync", view.viewID.id, string.Join("\t", stream.values));
            }
        }

        sealed class Peer
        {
            readonly TcpClient client;
            readonly StreamWriter writer;

            public Peer(TcpClient client, bool read)
            {
                this.client = client;
                client.NoDelay = true;
                writer = new StreamWriter(client.GetStream()) { AutoFlush = true, NewLine = "\n" };
                if (!read) return;
                var reader = new StreamReader(client.GetStream());
                new Thread(() =>
                {
                    try
                    {
                        string line;
                        while ((line = reader.ReadLine()) != null)
                        {
                            string received = line;
                            inbox.Enqueue(() => Receive(this, received));
                        }
                    }
                    catch (Exception) { }
                    inbox.Enqueue(() => Lost(this));
                }) { IsBackground = true }.Start();
            }

            public void Send(string line)
            {
                try { writer.WriteLine(line); }
                catch (Exception) { }
            }

            public void Close() { client.Close(); }
        }
    }

    /// <summary>The list of open hosts, kept in a file that the copies on this machine share.</summary>
    public static class MasterServer
    {
        static string gameType, gameName, comment;
        static string requestedType;
        static int requestFrame;
        static HostData[] received = new HostData[0];

        static string Path
        {
            get
            {
                return Environment.GetEnvironmentVariable("TANK_HOSTS")
                    ?? System.IO.Path.Combine(System.IO.Path.GetTempPath(), "tank-hosts.txt");
            }
        }

        /// <summary>Servers only: adds or updates this copy's entry.</summary>
        public static void RegisterHost(string type, string name, string hostComment)
        {
            if (!Network.isServer) return;
            gameType = type;
            gameName = name;
            comment = hostComment;
            Refresh();
        }

        public static void UnregisterHost()
        {
            if (gameType == null) return;
            gameType = null;
            Refresh();
        }

        internal static void Refresh()
        {
            var lines = Read().Where(l => l[3] != Network.port.ToString()).Select(l => string.Join("\t", l)).ToList();
            if (gameType != null && Network.isServer)
            {
                lines.Add(string.Join("\t", gameType, gameName, comment, Network.port, Network.connectedPlayers, Network.maxConnections + 1));
            }
            Retry(() => File.WriteAllLines(Path, lines));
        }

        static List<string[]> Read()
        {
            var lines = new List<string[]>();
            if (File.Exists(Path)) Retry(() => lines = File.ReadAllLines(Path).Select(l => l.Split('\t')).Where(l => l.Length == 6).ToList());
            return lines;
        }

        static void Retry(Action fileAccess)
        {
            for (int attempt = 0; ; attempt++)
            {
                try
                {
                    fileAccess();
                    return;
                }
                catch (IOException) when (attempt < 50)
                {
                    Thread.Sleep(10);
                }
            }
        }

        /// <summary>The list arrives with OnMasterServerEvent on the next frame.</summary>
        public static void RequestHostList(string type)
        {
            requestedType = type;
            requestFrame = Engine.frame;
        }

        internal static void Poll()
        {
            if (requestedType == null || Engine.frame <= requestFrame) return;
            received = Read().Where(l => l[0] == requestedType).Select(l => new HostData
            {
                gameType = l[0], gameName = l[1], comment = l[2], port = int.Parse(l[3]),
                connectedPlayers = int.Parse(l[4]), playerLimit = int.Parse(l[5]),
            }).ToArray();
            requestedType = null;
            Engine.Broadcast("OnMasterServerEvent", MasterServerEvent.HostListReceived);
        }

        public static HostData[] PollHostList() { return received; }
    }
}

namespace UnityEngine.Networking
{
    public class NetworkConnection { }
}
