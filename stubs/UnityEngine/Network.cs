// Stand-in for Unity 3's networking (Network, NetworkView, NetworkViewID, NetworkPlayer, BitStream, MasterServer):
// a host and its clients, every one this program, on 127.0.0.1 over TCP. Clients' messages pass through the host,
// which keeps buffered RPCs and instantiations and replays them to a client that joins later.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;

namespace UnityEngine {
    /// <summary>
    /// Every message is a byte array led by a kind character and sent with a four-byte length in
    /// front. Receive accepts waiting connections, cuts each peer's bytes into whole messages on
    /// one queue and, while isMessageQueueRunning holds, handles them with HostHandles on the host
    /// and ClientHandles elsewhere. Views are found through one static dictionary keyed by view
    /// number alone: scene views take levelPrefix * 1000 plus a counter, and instantiated ones take
    /// (player + 1) * 1000000 plus a running count. SendState writes each owned, active view
    /// through OnSerializeNetworkView and spreads the bytes. Shutdown clears the connections,
    /// queue, buffer and views.
    /// </summary>
    public enum RPCMode { Server, Others, OthersBuffered, All, AllBuffered }
    public enum NetworkConnectionError { NoError, ConnectionFailed, TooManyConnectedPlayers, InvalidPassword }
    public enum NetworkDisconnection { LostConnection, Disconnected }

    [AttributeUsage(AttributeTargets.Method)]
    public class RPC : Attribute { }

    public struct NetworkPlayer {
        internal int id;
        internal NetworkPlayer(int id) { this.id = id; }
        public static bool operator ==(NetworkPlayer a, NetworkPlayer b) { return a.id == b.id; }
        public static bool operator !=(NetworkPlayer a, NetworkPlayer b) { return a.id != b.id; }
    }

    public struct NetworkViewID {
        internal int id, owner;
        internal NetworkViewID(int id, int owner) { this.id = id; this.owner = owner; }
        public static NetworkViewID unassigned { get { return new NetworkViewID(); } }
    }

    // the player who sent an RPC: the host takes it from the connection the message came on
    public struct NetworkMessageInfo {
        internal NetworkPlayer m_sender;
        public NetworkPlayer sender { get { return m_sender; } }
    }

    public class BitStream {
        BinaryWriter writer;
        BinaryReader reader;
        internal BitStream(BinaryWriter writer, BinaryReader reader) { this.writer = writer; this.reader = reader; }
        public bool isWriting { get { return writer != null; } }
        public void Serialize(ref bool value) { if (writer != null) writer.Write(value); else value = reader.ReadBoolean(); }
        public void Serialize(ref int value) { if (writer != null) writer.Write(value); else value = reader.ReadInt32(); }
        public void Serialize(ref short value) { if (writer != null) writer.Write(value); else value = reader.ReadInt16(); }
        public void Serialize(ref float value) { if (writer != null) writer.Write(value); else value = reader.ReadSingle(); }
        public void Serialize(ref Vector3 value) { Serialize(ref value.x); Serialize(ref value.y); Serialize(ref value.z); }
        public void Serialize(ref Quaternion value) { Serialize(ref value.x); Serialize(ref value.y); Serialize(ref value.z); Serialize(ref value.w); }
        public void Serialize(ref NetworkViewID value) { Serialize(ref value.id); Serialize(ref value.owner); }
    }

    public class NetworkView : Behaviour {
        [NonSerialized] NetworkViewID m_viewID;
        public int group;

        public NetworkView() { if (StandIn.loading) viewID = Network.SceneViewID(); }

        public NetworkViewID viewID {
            get { return m_viewID; }
            internal set { Network.Forget(this); m_viewID = value; Network.views[value.id] = this; }
        }
        public NetworkPlayer owner { get { return new NetworkPlayer(m_viewID.owner); } }
        public bool isMine { get { return m_viewID.owner == Network.player.id; } }

        public void RPC(string name, RPCMode mode, params object[] args) { Network.SendRPC(this, name, (int)mode, -1, args); }
        public void RPC(string name, NetworkPlayer target, params object[] args) { Network.SendRPC(this, name, -1, target.id, args); }

        public static NetworkView Find(NetworkViewID viewID) {
            NetworkView v;
            return Network.views.TryGetValue(viewID.id, out v) && v != null ? v : null;
        }
    }

    public static class MasterServer {
        // the registrations this host made: game type, game name, comment (no master server exists here)
        public static List<string[]> registeredHosts = new List<string[]>();
        public static void RegisterHost(string gameTypeName, string gameName, string comment) {
            registeredHosts.Add(new string[] { gameTypeName, gameName, comment });
        }
    }

    public static class Network {
        class Peer { public TcpClient tcp; public int player = -1; public List<byte> data = new List<byte>(); public bool closed; }
        class Buffered { public byte[] message; public int sender; public int[] viewIds; }

        internal static Dictionary<int, NetworkView> views = new Dictionary<int, NetworkView>();
        static List<Peer> peers = new List<Peer>();
        static Queue<KeyValuePair<Peer, byte[]>> inbox = new Queue<KeyValuePair<Peer, byte[]>>();
        static List<Buffered> buffer = new List<Buffered>();
        static TcpListener listener;
        static int levelPrefix, sceneViews, allocated, maxConnections, nextPlayer = 1;
        static bool sendingEnabled = true, connectFailed;

        public static bool isServer;
        static bool isClient;
        public static bool isMessageQueueRunning = true;
        public static string incomingPassword = string.Empty;
        public static NetworkPlayer player;

        internal static void Shutdown() {
            foreach (Peer p in peers) { Send(p, Message('B', w => { })); p.tcp.Close(); }
            if (listener != null) listener.Stop();
            listener = null;
            peers.Clear(); inbox.Clear(); buffer.Clear(); views.Clear();
            isServer = isClient = connectFailed = false;
            isMessageQueueRunning = sendingEnabled = true;
            player = new NetworkPlayer(0);
            nextPlayer = 1;
            levelPrefix = 0;
            MasterServer.registeredHosts.Clear();
        }

        /// <summary>
        /// useNat is ignored, and the listener binds only the loopback address, unlike Unity, which
        /// listens on every interface.
        /// </summary>
        public static NetworkConnectionError InitializeServer(int connections, int listenPort, bool useNat) {
            try {
                listener = new TcpListener(IPAddress.Loopback, listenPort);
                listener.Start();
            } catch (SocketException) {
                listener = null;
                return NetworkConnectionError.ConnectionFailed;
            }
            maxConnections = connections;
            isServer = true;
            player = new NetworkPlayer(0);
            StandIn.SendToAll("OnServerInitialized");
            return NetworkConnectionError.NoError;
        }

        /// <summary>
        /// Connect blocks for up to three seconds while the TCP link opens, where Unity returns at
        /// once and connects in the background; a failure is both returned here and reported as
        /// OnFailedToConnect on the next Receive.
        /// </summary>
        public static NetworkConnectionError Connect(string IP, int remotePort, string password) {
            TcpClient tcp = new TcpClient();
            try {
                if (!tcp.ConnectAsync(IP, remotePort).Wait(3000)) throw new SocketException();
            } catch (Exception) {
                connectFailed = true;
                return NetworkConnectionError.ConnectionFailed;
            }
            player = new NetworkPlayer(-1);
            Peer host = new Peer { tcp = tcp, player = 0 };
            peers.Add(host);
            Send(host, Message('H', w => w.Write(password)));
            return NetworkConnectionError.NoError;
        }

        public static void SetLevelPrefix(int prefix) { levelPrefix = prefix; }
        /// <summary>
        /// group is ignored, so one flag turns off state sending for every view, where Unity
        /// switches only the given group.
        /// </summary>
        public static void SetSendingEnabled(int group, bool enabled) { sendingEnabled = enabled; }
        internal static void BeginLevel() { sceneViews = 0; }
        internal static NetworkViewID SceneViewID() { return new NetworkViewID(levelPrefix * 1000 + ++sceneViews, 0); }
        internal static void Forget(NetworkView v) {
            NetworkView known;
            if (views.TryGetValue(v.viewID.id, out known) && ReferenceEquals(known, v)) views.Remove(v.viewID.id);
        }

        static byte[] Message(char kind, Action<BinaryWriter> write) {
            MemoryStream m = new MemoryStream();
            BinaryWriter w = new BinaryWriter(m);
            w.Write(kind);
            write(w);
            return m.ToArray();
        }

        static void Send(Peer p, byte[] message) {
            if (p.closed) return;
            try {
                NetworkStream s = p.tcp.GetStream();
                s.Write(BitConverter.GetBytes(message.Length), 0, 4);
                s.Write(message, 0, message.Length);
            } catch (Exception) {
                p.closed = true;
                inbox.Enqueue(new KeyValuePair<Peer, byte[]>(p, null));
            }
        }

        static void SendToClients(byte[] message, int except) {
            foreach (Peer p in peers.ToArray()) if (p.player > 0 && p.player != except) Send(p, message);
        }

        // to every other peer: from the host to its clients, from a client to the host, which passes it on
        static void Spread(byte[] message) {
            if (isServer) SendToClients(message, 0);
            else if (isClient) Send(peers[0], message);
        }

        internal static void Receive() {
            if (connectFailed) {
                connectFailed = false;
                StandIn.SendToAll("OnFailedToConnect", NetworkConnectionError.ConnectionFailed);
            }
            while (listener != null && listener.Pending()) peers.Add(new Peer { tcp = listener.AcceptTcpClient() });
            foreach (Peer p in peers.ToArray()) Read(p);
            while (isMessageQueueRunning && inbox.Count > 0) {
                KeyValuePair<Peer, byte[]> m = inbox.Dequeue();
                if (m.Value == null || (char)m.Value[0] == 'B') Disconnected(m.Key, m.Value == null);
                else if (isServer) HostHandles(m.Key, m.Value);
                else ClientHandles(m.Key, m.Value);
            }
        }

        static void Read(Peer p) {
            if (p.closed) return;
            try {
                Socket s = p.tcp.Client;
                if (s.Poll(0, SelectMode.SelectRead)) {
                    byte[] chunk = new byte[Math.Max(s.Available, 1)];
                    int n = s.Receive(chunk);
                    if (n == 0) throw new IOException();
                    for (int i = 0; i < n; i++) p.data.Add(chunk[i]);
                }
            } catch (Exception) {
                p.closed = true;
            }
            while (p.data.Count >= 4) {
                int length = BitConverter.ToInt32(p.data.GetRange(0, 4).ToArray(), 0);
                if (p.data.Count < 4 + length) break;
                inbox.Enqueue(new KeyValuePair<Peer, byte[]>(p, p.data.GetRange(4, length).ToArray()));
                p.data.RemoveRange(0, 4 + length);
            }
            if (p.closed) inbox.Enqueue(new KeyValuePair<Peer, byte[]>(p, null));
        }

        static void Disconnected(Peer p, bool lost) {
            if (!peers.Remove(p)) return;
            p.closed = true;
            p.tcp.Close();
            if (isServer) {
                if (p.player > 0) StandIn.SendToAll("OnPlayerDisconnected", new NetworkPlayer(p.player));
            } else if (isClient) {
                isClient = false;
                StandIn.SendToAll("OnDisconnectedFromServer", lost ? NetworkDisconnection.LostConnection : NetworkDisconnection.Disconnected);
            }
        }

        static void HostHandles(Peer from, byte[] message) {
            BinaryReader r = new BinaryReader(new MemoryStream(message));
            switch (r.ReadChar()) {
                case 'H':
                    int error = 0;
                    if (r.ReadString() != incomingPassword) error = (int)NetworkConnectionError.InvalidPassword;
                    else if (peers.FindAll(p => p.player > 0).Count >= maxConnections) error = (int)NetworkConnectionError.TooManyConnectedPlayers;
                    if (error != 0) {
                        Send(from, Message('F', w => w.Write(error)));
                        from.closed = true;
                        peers.Remove(from);
                        return;
                    }
                    from.player = nextPlayer++;
                    Send(from, Message('W', w => w.Write(from.player)));
                    foreach (Buffered b in buffer.ToArray()) Send(from, b.message);
                    break;
                case 'I':
                    Buffered entry = Spawn(message);
                    entry.sender = from.player;
                    buffer.Add(entry);
                    SendToClients(message, from.player);
                    break;
                case 'R': BitConverter.GetBytes(from.player).CopyTo(message, 1); Dispatch(message); break;
                case 'S': ApplyState(r); SendToClients(message, from.player); break;
                case 'D': DestroyView(r.ReadInt32()); SendToClients(message, from.player); break;
                case 'X':
                    if (r.ReadBoolean()) RemoveRPCs(new NetworkPlayer(r.ReadInt32()));
                    else RemoveRPCs(new NetworkViewID(r.ReadInt32(), 0));
                    break;
            }
        }

        static void ClientHandles(Peer from, byte[] message) {
            BinaryReader r = new BinaryReader(new MemoryStream(message));
            switch (r.ReadChar()) {
                case 'W':
                    player = new NetworkPlayer(r.ReadInt32());
                    isClient = true;
                    StandIn.SendToAll("OnConnectedToServer");
                    break;
                case 'F':
                    peers.Remove(from);
                    from.tcp.Close();
                    player = new NetworkPlayer(0);
                    StandIn.SendToAll("OnFailedToConnect", (NetworkConnectionError)r.ReadInt32());
                    break;
                case 'I': Spawn(message); break;
                case 'R': Execute(message); break;
                case 'S': ApplyState(r); break;
                case 'D': DestroyView(r.ReadInt32()); break;
                case 'P': DestroyOwnedBy(r.ReadInt32()); break;
            }
        }

        /// <summary>
        /// group is ignored, and the copy is cloned from an inactive root object that has the
        /// prefab's name, not from prefab itself; if none is found, nothing appears and null is
        /// returned, while Unity instantiates the prefab it is given.
        /// </summary>
        public static Object Instantiate(Object prefab, Vector3 position, Quaternion rotation, int group) {
            GameObject source = prefab as GameObject ?? ((Component)prefab).gameObject;
            int count = ViewsIn(source).Count;
            byte[] message = Message('I', w => {
                w.Write(player.id); w.Write(source.name);
                w.Write(position.x); w.Write(position.y); w.Write(position.z);
                w.Write(rotation.x); w.Write(rotation.y); w.Write(rotation.z); w.Write(rotation.w);
                w.Write(count);
                for (int i = 0; i < count; i++) w.Write((player.id + 1) * 1000000 + ++allocated);
            });
            Spawned entry = Spawn(message);
            if (isServer) buffer.Add(entry);
            Spread(message);
            return entry.spawned;
        }

        class Spawned : Buffered { public GameObject spawned; }

        static Spawned Spawn(byte[] message) {
            BinaryReader r = new BinaryReader(new MemoryStream(message));
            r.ReadChar();
            int owner = r.ReadInt32();
            string name = r.ReadString();
            Vector3 position = new Vector3(r.ReadSingle(), r.ReadSingle(), r.ReadSingle());
            Quaternion rotation = new Quaternion(r.ReadSingle(), r.ReadSingle(), r.ReadSingle(), r.ReadSingle());
            int[] ids = new int[r.ReadInt32()];
            for (int i = 0; i < ids.Length; i++) ids[i] = r.ReadInt32();
            Spawned entry = new Spawned { message = message, sender = owner, viewIds = ids };
            GameObject prefab = StandIn.objects.Find(go => go.name == name && !go.active && go.transform.parent == null);
            if (prefab == null) return entry;
            entry.spawned = (GameObject)StandIn.Clone(prefab, position, rotation, copy => {
                List<NetworkView> made = ViewsIn(copy);
                for (int i = 0; i < made.Count; i++) made[i].viewID = new NetworkViewID(ids[i], owner);
            });
            return entry;
        }

        // the network views of an object and its children, in the same order on every peer
        static List<NetworkView> ViewsIn(GameObject go) {
            List<NetworkView> found = new List<NetworkView>();
            foreach (Transform t in go.SelfAndDescendants())
                foreach (Component c in t.gameObject.components) if (c is NetworkView) found.Add((NetworkView)c);
            return found;
        }

        internal static void SendRPC(NetworkView view, string name, int mode, int target, object[] args) {
            byte[] message = Message('R', w => {
                w.Write(player.id); w.Write(mode); w.Write(target); w.Write(view.viewID.id); w.Write(name);
                w.Write(args.Length);
                // Only string, int, float, bool and NetworkViewID arguments are written; any
                // other, such as a Vector3, fails the cast to NetworkViewID and throws, whereas
                // Unity's RPCs also carry Vector3, Quaternion and NetworkPlayer.
                foreach (object a in args) {
                    if (a is string) { w.Write('s'); w.Write((string)a); }
                    else if (a is int) { w.Write('i'); w.Write((int)a); }
                    else if (a is float) { w.Write('f'); w.Write((float)a); }
                    else if (a is bool) { w.Write('b'); w.Write((bool)a); }
                    else { NetworkViewID id = (NetworkViewID)a; w.Write('v'); w.Write(id.id); w.Write(id.owner); }
                }
            });
            if (isServer) Dispatch(message);
            else {
                if (isClient && target != player.id) Send(peers[0], message);
                if (target == player.id || mode == (int)RPCMode.All || mode == (int)RPCMode.AllBuffered) Execute(message);
            }
        }

        // the host's routing of an RPC, its own or a client's
        static void Dispatch(byte[] message) {
            BinaryReader r = new BinaryReader(new MemoryStream(message));
            r.ReadChar();
            int sender = r.ReadInt32(), mode = r.ReadInt32(), target = r.ReadInt32(), view = r.ReadInt32();
            bool buffered = mode == (int)RPCMode.AllBuffered || mode == (int)RPCMode.OthersBuffered;
            foreach (Peer p in peers.ToArray())
                if (p.player > 0 && p.player != sender && (target < 0 ? mode != (int)RPCMode.Server : target == p.player)) Send(p, message);
            if (buffered) buffer.Add(new Buffered { message = message, sender = sender, viewIds = new int[] { view } });
            if (target == 0 || (target < 0 && (sender != 0 || mode == (int)RPCMode.All || mode == (int)RPCMode.AllBuffered || mode == (int)RPCMode.Server)))
                Execute(message);
        }

        static void Execute(byte[] message) {
            BinaryReader r = new BinaryReader(new MemoryStream(message));
            r.ReadChar();
            NetworkMessageInfo info = new NetworkMessageInfo { m_sender = new NetworkPlayer(r.ReadInt32()) };
            r.ReadInt32(); r.ReadInt32();
            NetworkView view = NetworkView.Find(new NetworkViewID(r.ReadInt32(), 0));
            string name = r.ReadString();
            object[] args = new object[r.ReadInt32() + 1];
            args[args.Length - 1] = info;
            for (int i = 0; i < args.Length - 1; i++) {
                switch (r.ReadChar()) {
                    case 's': args[i] = r.ReadString(); break;
                    case 'i': args[i] = r.ReadInt32(); break;
                    case 'f': args[i] = r.ReadSingle(); break;
                    case 'b': args[i] = r.ReadBoolean(); break;
                    default: args[i] = new NetworkViewID(r.ReadInt32(), r.ReadInt32()); break;
                }
            }
            if (view == null) return;
            foreach (Component c in view.gameObject.components.ToArray())
                if (c is MonoBehaviour) StandIn.Call(c, name, args);
        }

        internal static void SendState() {
            if (!sendingEnabled || !(isServer || isClient)) return;
            foreach (NetworkView v in new List<NetworkView>(views.Values)) {
                if (v == null || !v.isMine || !v.gameObject.activeInHierarchy) continue;
                MemoryStream data = new MemoryStream();
                Serialize(v, new BitStream(new BinaryWriter(data), null));
                if (data.Length > 0) Spread(Message('S', w => { w.Write(v.viewID.id); w.Write(data.ToArray()); }));
            }
        }

        static void ApplyState(BinaryReader r) {
            NetworkView v = NetworkView.Find(new NetworkViewID(r.ReadInt32(), 0));
            if (v == null || v.isMine) return;
            Serialize(v, new BitStream(null, r));
        }

        /// <summary>
        /// Each component gets a default NetworkMessageInfo, so its sender reads as player 0
        /// whoever sent the state, unlike Unity, which fills in the real sender.
        /// </summary>
        static void Serialize(NetworkView v, BitStream stream) {
            foreach (Component c in v.gameObject.components.ToArray())
                if (c is MonoBehaviour && ((MonoBehaviour)c).started) StandIn.Call(c, "OnSerializeNetworkView", stream, new NetworkMessageInfo());
        }

        static void DestroyView(int id) {
            NetworkView v = NetworkView.Find(new NetworkViewID(id, 0));
            if (v != null) Object.Destroy(v.gameObject);
        }

        public static void Destroy(GameObject gameObject) {
            NetworkView v = gameObject.GetComponent<NetworkView>();
            Object.Destroy(gameObject);
            if (v != null) Spread(Message('D', w => w.Write(v.viewID.id)));
        }

        static void DestroyOwnedBy(int owner) {
            foreach (NetworkView v in new List<NetworkView>(views.Values))
                if (v != null && v.viewID.owner == owner) Object.Destroy(v.gameObject);
        }

        public static void DestroyPlayerObjects(NetworkPlayer playerID) {
            DestroyOwnedBy(playerID.id);
            Spread(Message('P', w => w.Write(playerID.id)));
        }

        public static void RemoveRPCs(NetworkViewID viewID) {
            if (isServer) buffer.RemoveAll(b => Array.IndexOf(b.viewIds, viewID.id) >= 0);
            else if (isClient) Send(peers[0], Message('X', w => { w.Write(false); w.Write(viewID.id); }));
        }

        public static void RemoveRPCs(NetworkPlayer playerID) {
            if (isServer) buffer.RemoveAll(b => b.sender == playerID.id);
            else if (isClient) Send(peers[0], Message('X', w => { w.Write(true); w.Write(playerID.id); }));
        }
    }
}
