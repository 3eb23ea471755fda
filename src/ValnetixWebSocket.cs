/*
 * Singleton Unity component that exchanges Coop_Model_Base packets with a relay server over a
 * BestHTTP WebSocket. Each outgoing model gets a fixed-width text header with version, header
 * length, sender id, receiver id, promise flag and sequence number, followed by a JSON or
 * MessagePack payload. Promised packets are kept in m_ResendPacket and sent again every
 * m_ResendInterval until a matching ACK removes them. Incoming messages are queued by the socket
 * callback, drained in Update, and passed to OnReceivePacket, which after OnOpen clears
 * acknowledged resends, acks promised packets and drops duplicates before calling
 * ReceivePacketAction. Connect must run first, because it creates the duplicate logs and the
 * socket.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using BestHTTP.WebSocket;
using MsgPack;

public class ValnetixWebSocket : Singleton<ValnetixWebSocket>
{
    /// <summary>
    /// Used as the receiver id for traffic meant for the relay itself: SendAck addresses ACKs to
    /// it, and Serialize takes the JSON branch for it even when useMsgPack is set.
    /// </summary>
    public const string    SERVER_TOKEN    = "                                ";
    public const string    BROADCAST_TOKEN = "@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@";
    public const string    PROTOCOL_VERSION = "00";
    /// <summary>
    /// Ring-buffer sizes for DoAction's duplicate check: 100 recent sequence numbers per packet
    /// type, and 300 for DAMAGE, set up in Connect.
    /// </summary>
    private const int      ackLogCapacity = 100;
    private const int      damageAckLogCapacity = 300;
    /// <summary>
    /// Restamped by every message and pong; CoonectionWatchDog raises UnexpectedDisconnected once
    /// 10 seconds pass without either.
    /// </summary>
    private DateTime       m_LastPacketReceivedTime = default(DateTime);
    private const float    HeartbeatTimeout = 10f; 
    private const float    HeartbeatInterval = 3f;

    /// <summary>
    /// When true, packets not addressed to SERVER_TOKEN carry a MessagePack payload instead of
    /// JSON, and receivers detect this by a leading space in the payload.
    /// </summary>
    public bool useMsgPack = false;

    [SerializeField]
    private float          m_ConnectTimeOut;
    [SerializeField]
    private int            m_MaxConnectFailed;
    [SerializeField]
    private float          m_TimeOut;
    [SerializeField]
    private int            m_TimeOutCount;
    /// <summary>
    /// Seconds between resend sweeps, and also the age a pending packet must exceed before it is
    /// sent again.
    /// </summary>
    [SerializeField]
    private float          m_ResendInterval = 5f;
    private const int      MaxResendCount = 3;
    private WebSocket      m_Sock = null;
    /// <summary>
    /// Promised packets awaiting an ACK, keyed by sequence number; Send_Impl, the resend coroutine
    /// and ACK handling all lock on this dictionary.
    /// </summary>
    private Dictionary<int, ResendPacketStruct> m_ResendPacket = new Dictionary<int, ResendPacketStruct>();

    /// <summary>
    /// Final consumer of packets that pass DoAction's duplicate check.
    /// </summary>
    public System.Action<Coop_Model_Base> ReceivePacketAction = null;
    /// <summary>
    /// Handler chain run on each dequeued packet; OnOpen adds resend removal, ACK sending and
    /// DoAction in that order, and PrepareClose resets it to a no-op.
    /// </summary>
    public System.Action<Coop_Model_Base> OnReceivePacket;

    [SerializeField]
    private string         m_fromId;  //サーバーから送られてきたID
    [SerializeField]
    private int            m_ackPrefix = 0;  //サーバーから送られてきたID

    [SerializeField]
    private int            packet_unique_id = 0;  // unique ID per packet

    /// <summary>
    /// Set true in OnOpen and false in PrepareClose; IsConnected reads it, and Update and both
    /// coroutines loop on IsConnected.
    /// </summary>
    private bool           m_IsConnect = false;
    /// <summary>
    /// With ackPrefix 3 and m_sequence 42 the sequence number is 30000042. m_sequence wraps to 0
    /// before it reaches this value, so the low part stays below it.
    /// </summary>
    public  const int      AckPrefixIndexMul = 10000000;
    private int            m_sequence = 0; //save local index;
    private int            m_ReceivedSequence = 0;
    /// <summary>
    /// Number of PACKET_TYPE names, set in Connect; it sizes m_ReceivedAck and bounds DoAction's
    /// type check.
    /// </summary>
    private int            m_PacketTypeNum = 0;
    // Unity 側で受け取ったパケットを一時的に保管するキュー
    private class ReceivePacket
    {
        /// <summary>
        /// Raw message text; ProcessPacket parses it only when deserialized is null, and OnMessage
        /// leaves it null for non-MessagePack payloads.
        /// </summary>
        public string stream;
        public Coop_Model_Base deserialized;
    }

    /// <summary>
    /// One pending promised packet: the exact serialized text to resend, when it was last sent, how
    /// often it was resent, and an optional ACK callback that can veto removal.
    /// </summary>
    private class ResendPacketStruct
    {
        private float m_SendTime;
        private int m_Sequence;
        private int m_resendCount;
        private string m_stream;
        private Func<Coop_Model_ACK, bool> m_onReceiveAck;
        /// <summary>
        /// Exact runtime type of the model, matched by RemoveResendQueueOfType.
        /// </summary>
        private Type m_packetType;

        public float SendTime {
            get {
                return m_SendTime;
            }
            set {
                m_SendTime = value;
            }
        }

        public int Sequence {
            get {
                return m_Sequence;
            }
            set {
                m_Sequence = value;
            }
        }

        public int ResendCount {
            get {
                return m_resendCount;
            }
            set {
                m_resendCount = value;
            }
        }

        public string Stream {
            get {
                return m_stream;
            }
            set {
                m_stream = value;
            }
        }

        public Func<Coop_Model_ACK, bool> OnReceiveAck {
            get {
                return m_onReceiveAck;
            }
            set {
                m_onReceiveAck = value;
            }
        }

        public Type PacketType {
            get {
                return m_packetType;
            }
            set {
                m_packetType = value;
            }
        }
    }

    /// <summary>
    /// Filled by OnMessage and drained one entry at a time in Update; enqueue, dequeue and clear
    /// take a lock on it.
    /// </summary>
    private EditableQueue<ReceivePacket> m_ReceivePacketQueue = new EditableQueue<ReceivePacket>();

    /// <summary>
    /// Ring buffer of recently seen sequence numbers for one packet type; cursor is the next slot
    /// to overwrite.
    /// </summary>
    public class AckLog
    {
        public int cursor = 0;
        public int[] receivedIds = new int[ackLogCapacity];
    };
    
    /// <summary>
    /// Indexed by packet type c, and null until Connect builds it.
    /// </summary>
    private AckLog[] m_ReceivedAck = null;

    [SerializeField]
    private string m_RelayServer = null;

    private MsgPack.ObjectPacker m_packer = new MsgPack.ObjectPacker ();

    /// <summary>
    /// Pairs of due time and serialized text, sent by ProcessNativeSend once Time.time passes the
    /// due time.
    /// </summary>
    private Queue<KeyValuePair<float, string>> m_DelayedQueue = new Queue<KeyValuePair<float, string>>();

    [SerializeField]
    private CONNECTION_STATUS m_CurrentConnectionStatus;
    public CONNECTION_STATUS CurrentConnectionStatus {
        get {
            return m_CurrentConnectionStatus;
        }
        private set {
            m_CurrentConnectionStatus = value;
        }
    }

    public enum CONNECTION_STATUS {
        NONE,
        CONNECTED,
        OPENING,
        CLOSED,
        ERROR
    }

    List<System.Exception> _errorList = new List<System.Exception>();

    /// <summary>
    /// Raised by OnClosed while the connection is still marked open, and by the watchdog on
    /// heartbeat timeout.
    /// </summary>
    public event EventHandler UnexpectedDisconnected;
    public event EventHandler ErrorOccurred;

    protected virtual void OnUnexpectedDisconnected(EventArgs e) 
    {
        if (UnexpectedDisconnected != null)
            UnexpectedDisconnected(this, e);
    }

    /// <summary>
    /// Always raises ErrorOccurred; the exception itself is stored only when m_ErrorCheck is true.
    /// </summary>
    protected virtual void OnErrorOccurred(EventArgs e, System.Exception ex) 
    {
        if (ErrorOccurred != null)
            ErrorOccurred(this, e);
        if (m_ErrorCheck)
            _errorList.Add (ex);
    }

    /// <summary>
    /// Sequence number of the last promised send, built the same way as in Send.
    /// </summary>
    public int CurrentSequenceNo {
        get {
            return m_ackPrefix * AckPrefixIndexMul + m_sequence;
        }
    }

    public float ConnectionTimeOut
    {
        get {
            return m_ConnectTimeOut;
        }
    }

    public int ReceivedSequence
    {
        get {
            return m_ReceivedSequence;
        }
        set {
            m_ReceivedSequence = value;
        }
    } 

    /// <summary>
    /// Reconnects with the relay URL, id and prefix stored by the last call or set in the
    /// inspector.
    /// </summary>
    public void Connect()
    {
        Connect(m_RelayServer, m_fromId, m_ackPrefix);
    }

    public void Connect(string path, string fromId, int ackPrefix)
    {
        // Drops packets and pending resends left over from a previous session before new callbacks
        // can add to them.
        lock(m_ReceivePacketQueue) {
            m_ReceivePacketQueue.Clear();
        }
        lock (m_ResendPacket) {
            m_ResendPacket.Clear();
        }
        m_RelayServer = path;
        m_fromId = fromId;
        m_ackPrefix = ackPrefix;
        // One AckLog per PACKET_TYPE value, so model.c can index the array directly; DAMAGE gets
        // the larger 300-entry buffer.
        m_PacketTypeNum = Enum.GetNames(typeof(PACKET_TYPE)).Length;
        m_ReceivedAck = new AckLog[m_PacketTypeNum];
        for (var i = 0; i < m_PacketTypeNum; i++)
        {
            m_ReceivedAck[i] = new AckLog();
        }
        m_ReceivedAck[(int)PACKET_TYPE.DAMAGE].receivedIds = new int[damageAckLogCapacity];
        NativeConnect(m_RelayServer);
    }

    /// <summary>
    /// Stops the resend and watchdog coroutines and swaps both receive delegates for no-ops. This
    /// also removes the handlers OnOpen added, so a later open does not register them twice.
    /// Clearing m_IsConnect lets OnClosed tell a requested close from an unexpected one.
    /// </summary>
    public void PrepareClose()
    {
        StopAllCoroutines();
        ReceivePacketAction = _ => {};
        OnReceivePacket = _ => {};
        m_IsConnect = false;
        CurrentConnectionStatus = CONNECTION_STATUS.CLOSED;
    }

    /// <summary>
    /// Code 1000 is the WebSocket normal-closure code.
    /// </summary>
    public void Close(ushort code = 1000, string msg = "Bye!")
    {
        PrepareClose();
        m_Sock.Close(code, msg);
    }

    public bool IsConnected()
    {
        return NativeIsConnect() == "1";    
    }

    public int Send<T>(T model, string toId, bool promise = true) where T : Coop_Model_Base
    {
        return this.Send(model, typeof(T), toId, promise);
    }

    /// <summary>
    /// Stamps the sender, receiver, client type and a unique id, assigns a sequence number if
    /// promised, then sends. It returns the sequence number for IsCompleteSend, or -1 when no ACK
    /// is expected.
    /// </summary>
    public int Send(Coop_Model_Base model, Type type, string toId, bool promise = true, Func<Coop_Model_ACK, bool> onReceiveAck = null)
    {
        model.from_user_id = m_fromId;
        model.to_user_id = toId;
        model.ct = Coop_Model_Base.GetClientType();
        model.uniqueId = packet_unique_id++;
        if (promise)
        {
            // Example: with prefix 2 and m_sequence at 9999999, the increment gives 10000000,
            // which wraps to 0, so the number is 20000000; the next send gives 20000001.
            m_sequence++;
            if (m_sequence >= AckPrefixIndexMul)
            {
                m_sequence = 0;
            }
            int ackPrefix = m_ackPrefix;
            model.sequence_no = ackPrefix * AckPrefixIndexMul + m_sequence;
        }
        else
        {
            // -1 marks a packet that the receiver will not ack and that is not queued for resend.
            model.sequence_no = -1;
        }
        model.p = promise;
        float time = Time.time;

        if (useMsgPack)
        {
            Send_Impl(time, model, type, toId, promise, onReceiveAck);
        }
        else
        {
            Send_Impl(time, model, type, toId, promise, onReceiveAck);
        }

        return model.sequence_no;
    }

    private void Send_Impl(float time, Coop_Model_Base model, Type type, string toId, bool promise, Func<Coop_Model_ACK, bool> onReceiveAck)
    {
        // The serialized text is kept unchanged, so a resend repeats the header and sequence
        // number exactly.
        string stream = Serialize(model, type);
        NativeSend(stream);

        if (promise)
        {
            ResendPacketStruct resend = new ResendPacketStruct();
            resend.Stream = stream;
            resend.SendTime = time;
            resend.Sequence = model.sequence_no;
            resend.OnReceiveAck = onReceiveAck;
            resend.PacketType = model.GetType();
            lock (m_ResendPacket) {
                // Keyed by sequence_no so an incoming ACK carrying that number can find and remove
                // the entry.
                m_ResendPacket.Add(model.sequence_no, resend);
            }
        }
        // Counting is gated by sentPacketInspection and skips ACK packets.
        if (sentPacketInspection && model.c != (int)PACKET_TYPE.ACK) {
            AddSentPacketMap (model.c);
        }
    }
    
    [SerializeField]
    private Dictionary<int, int> sentPacketNumMap = new Dictionary<int, int> ();
    [SerializeField]
    private Dictionary<int, int> sentAckNumMap = new Dictionary<int, int> ();

    /// <summary>
    /// True once an ACK removed the entry, or when the number was never queued, such as -1 from an
    /// unpromised send; OnClosed clearing the dictionary also makes every number complete.
    /// </summary>
    public bool IsCompleteSend(int sequence)
    {
        lock (m_ResendPacket)
        {
            return !m_ResendPacket.ContainsKey(sequence);
        }
    }
    #region UNITY_FUNCTIONS

    /// <summary>
    /// Adds a console log handler whose format joins time, logger name, level name and message with
    /// colons.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        var handler = new UnityConsoleHandler();
        handler.formatter = (record => string.Join (":", new string[]{ record.time.ToString (), record.loggerName, Logging.GetLevelName (record.level), record.formattedMessage }.Select (obj => obj.ToString ()).ToArray ()));
        _logger.AddHandler (handler);
        if (m_ErrorCheck)
            StartCoroutine(PostErrorDataToServer ());
    }

    private static Logger _logger = Logging.GetLogger ("root.valnetix-web-socket");

    /// <summary>
    /// Drains every queued packet each frame while connected. The lock covers only Dequeue, so
    /// handlers run outside it.
    /// </summary>
    private void Update()
    {
        while (IsConnected())
        {
            if (0 < m_ReceivePacketQueue.Count)
            {
                ReceivePacket recv;
                lock (m_ReceivePacketQueue) {
                    recv = m_ReceivePacketQueue.Dequeue ();
                }
                ProcessPacket(recv);
            }
            else
            {
                break;
            }

        }
    }

    /// <summary>
    /// MessagePack entries go straight to OnReceivePacket. A raw JSON message may hold several
    /// frames separated by '|'; each frame is parsed once as the base type to read packet_type,
    /// then again as the model type mapped from it.
    /// </summary>
    private void ProcessPacket(ReceivePacket packet)
    {
        if (packet.deserialized != null) {
            OnReceivePacket (packet.deserialized);
            return;
        }

        string stream = packet.stream;
        if (stream == null || stream.Length == 0)
        {
            return;
        }

        var packets = stream.Split(new char[]{'|'});
        foreach (var p in packets)
        {
            var s = Deserialize<Coop_Model_Base>(p);
            if (s != null)
            {
                Type type = PACKET_TYPE_Extention.GetModelType((PACKET_TYPE)s.packet_type);
                var model = Deserialize<Coop_Model_Base>(p, type);
                OnReceivePacket(model);
            }
        }
    }
    
    /// <summary>
    /// Payload layout: a leading space, then 8 Base64 characters encoding the 4-byte packet type
    /// integer, then Base64 MessagePack data. The type chooses the class to unpack into.
    /// </summary>
    private Coop_Model_Base ReceiveMsgPackStream(string stream) {
        string str = stream.Remove(0, 1);
        byte[] typeBytes = Convert.FromBase64String(str.Substring(0, 8));
        int typeInt = BitConverter.ToInt32(typeBytes, 0);
        PACKET_TYPE packet_type = (PACKET_TYPE)typeInt;

        Type type = PACKET_TYPE_Extention.GetModelType (packet_type);
        byte[] dataBytes = Convert.FromBase64String(str.Substring(8, str.Length-8));
        object outp = m_packer.Unpack (type, dataBytes);

        return outp as Coop_Model_Base;
    }

    /// <summary>
    /// ACKs are never acknowledged, which keeps peers from acking each other's ACKs.
    /// </summary>
    private void CheckAndSendAck(Coop_Model_Base model)
    {
        if (model.packet_type == PACKET_TYPE.ACK)
        {
            return ;
        }

        if (model != null && model.p)
        {
            SendAck(model);
        }
    }

    /// <summary>
    /// Echoes the received sequence number in an unpromised ACK sent to SERVER_TOKEN, so the ACK is
    /// JSON-encoded, gets sequence -1 and is never resent.
    /// </summary>
    private void SendAck(Coop_Model_Base m)
    {
        if (!IsConnected ()) {
            return;
        }

        if (sentPacketInspection) {
            AddResentPacketMap (m.c);
        }
        Coop_Model_ACK ack = new Coop_Model_ACK();
        ack.c = (int)PACKET_TYPE.ACK;
        ack.ack = m.sequence_no;
        ack.positive = true;

        Send(ack, SERVER_TOKEN, false);
    }

    #endregion
    #region NATIVE_INETERFACE

    /// <summary>
    /// Creates the socket, wires its callbacks and opens it with the status set to OPENING;
    /// handlers and coroutines start only once OnOpen fires.
    /// </summary>
    private void NativeConnect(string relayServer)
    {
        m_Sock = new WebSocket(new Uri(relayServer));

        m_Sock.OnOpen = delegate(WebSocket ws)
        {
            // WebSocket接続
            CurrentConnectionStatus = CONNECTION_STATUS.CONNECTED;
            m_IsConnect = true;
            ClearLastPacketReceivedTime();
            // The order matters: resend entries are cleared and ACKs are sent before DoAction
            // runs, so even a duplicate that DoAction drops is still acked.
            OnReceivePacket += RemoveResendQueue;
            OnReceivePacket += CheckAndSendAck;
            OnReceivePacket += DoAction;

            CoopManager.I.RegisterPacketRecieveAction();
            // Both loops run while IsConnected is true, and PrepareClose's StopAllCoroutines ends
            // them.
            StartCoroutine ("ResendPacket");
            StartCoroutine ("CoonectionWatchDog");
            GlobalDataManager.I.SetSleepTimeOutEnable(false);
        };

        m_Sock.OnMessage = delegate(WebSocket ws, string message)
        {
            // 受信
            // WebSocket パケットを受信する度に呼ばれる
            ClearLastPacketReceivedTime();
            // Only the first header in the message is parsed here; for JSON payloads the whole
            // text is queued for ProcessPacket.
            ReceivePacket deserializePacket = new ReceivePacket();
            deserializePacket.stream = message;

            // ヘッダー分解
            string fromId, toId, promise, sequence, payload;
            GetHeader(message, out fromId, out toId, out promise, out sequence, out payload);
            // A leading space marks a MessagePack payload, which is decoded here and given the
            // header's ids, promise flag and sequence number.
            if (payload[0] == ' ') {
                Coop_Model_Base outp = ReceiveMsgPackStream (payload);

                outp.from_user_id = fromId;
                outp.to_user_id = toId;
                outp.p = promise == "1";
                outp.sequence_no = int.Parse (sequence);

                deserializePacket.deserialized = outp;
                lock (m_ReceivePacketQueue) {
                    m_ReceivePacketQueue.Enqueue (deserializePacket);
                }
            } else {
                deserializePacket.deserialized = null;
                lock (m_ReceivePacketQueue) {
                    m_ReceivePacketQueue.Enqueue (deserializePacket);
                }
            }

        };

        // m_IsConnect is still true only if the close did not come through Close or PrepareClose,
        // so only then is UnexpectedDisconnected raised. Afterwards all pending receives, resends
        // and debug counters are discarded.
        m_Sock.OnClosed = delegate(WebSocket ws, ushort code, string message)
        {
            // WebSocketのClose要求、もしくはエラーが原因で切断された
            if (m_IsConnect)
            {
                // connected state
                OnUnexpectedDisconnected(EventArgs.Empty);
            }
            GlobalDataManager.I.SetSleepTimeOutEnable(true, 30f);
            PrepareClose();
            lock (m_ReceivePacketQueue) {
                m_ReceivePacketQueue.Clear ();
            }
            lock (m_ResendPacket) {
                m_ResendPacket.Clear();
            }
            sentPacketNumMap.Clear ();
            sentAckNumMap.Clear ();
        };

        // Sets the status to ERROR and raises ErrorOccurred; m_IsConnect and the coroutines are
        // not changed here.
        m_Sock.OnError = delegate(WebSocket ws, Exception ex)
        {
            // エラー発生時
            CurrentConnectionStatus = CONNECTION_STATUS.ERROR;
            OnErrorOccurred(EventArgs.Empty, ex);
        };

        // Pong replies to the ping thread count as traffic for the watchdog.
        m_Sock.OnPong = delegate(WebSocket ws, byte[] data)
        {
            ClearLastPacketReceivedTime();
        };
        CurrentConnectionStatus = CONNECTION_STATUS.OPENING;
        m_Sock.StartPingThread = true;
        // Pings every 3000 ms, well inside the 10-second watchdog timeout, so the pongs of an idle
        // but live connection keep refreshing m_LastPacketReceivedTime.
        m_Sock.PingFrequency = (int)(HeartbeatInterval * 1000);
        m_Sock.Open();
    }

    private void NativeSend(string stream)
    {
        m_Sock.Send(stream);
    }

    /// <summary>
    /// Sends every delayed entry whose due time has passed and stops at the first entry still
    /// pending, so entries must be enqueued in due-time order.
    /// </summary>
    private void ProcessNativeSend()
    {
        while (m_DelayedQueue.Count() > 0 && m_DelayedQueue.Peek().Key < Time.time)
        {
            KeyValuePair<float, string> s = m_DelayedQueue.Dequeue();
            m_Sock.Send(s.Value);
        }
    }

    /// <summary>
    /// When run as a coroutine, sends the text after a 0.8-second wait.
    /// </summary>
    private IEnumerator _NativeSend(string stream)
    {
        yield return new WaitForSeconds(0.8f);
        m_Sock.Send(stream);
    }
    
    private string NativeIsConnect()
    {
        return (m_IsConnect) ? "1" : "0";
    }

    /// <summary>
    /// Every m_ResendInterval seconds, resends each pending packet older than the interval and
    /// restamps its send time. Example with the default of 5: for a packet sent at 10 s, a sweep at
    /// 15 s sees an age of 5, which is not above 5, so it waits; a sweep at 20 s resends it.
    /// </summary>
    private IEnumerator ResendPacket()
    {
        while (IsConnected())
        {
            try
            {
                var now = Time.time;
                if (m_ResendPacket == null)
                {
                    break;
                }
                for (int i = 0; i < m_ResendPacket.Keys.Count; i++)
                {
                    // The lock is taken per element and the count is rechecked inside it, because
                    // ACK handling can remove entries between iterations.
                    lock (m_ResendPacket) {
                        if (i >= m_ResendPacket.Keys.Count) {
                            break;
                        }
                        ResendPacketStruct resend = m_ResendPacket.Values.ElementAt(i);
                        if (now - resend.SendTime > m_ResendInterval)
                        {
                            NativeSend(resend.Stream);
                            resend.SendTime = now;
                            resend.ResendCount += 1;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            // Any exception in the sweep is caught above, so the loop keeps running until
            // disconnect.
            yield return new WaitForSeconds(m_ResendInterval);
        }
    }

    /// <summary>
    /// An ACK whose number is not pending is ignored. Otherwise the entry's OnReceiveAck callback,
    /// if set, decides whether the ACK counts; a false return keeps the packet in the resend queue.
    /// </summary>
    private void RemoveResendQueue(Coop_Model_Base model)
    {
        if (model.packet_type == PACKET_TYPE.ACK)
        {
            Coop_Model_ACK ackModel = model as Coop_Model_ACK;
            // ACK 受け取ったらもう送らない
            lock (m_ResendPacket) {
                if (!m_ResendPacket.ContainsKey(ackModel.ack)) {
                    return;
                }
                var positive = ackModel.positive;
                var t = m_ResendPacket[ackModel.ack];
                if (t.OnReceiveAck != null) {
                    positive = t.OnReceiveAck(ackModel);
                }
                if (positive) {
                    m_ResendPacket.Remove(ackModel.ack);
                }
            }
        }
    }

    /// <summary>
    /// Iterates over a copied key list so entries can be removed during the loop; it matches the
    /// exact runtime type, not subclasses.
    /// </summary>
    public void RemoveResendQueueOfType(Type removeType)
    {
        lock (m_ResendPacket) {
            foreach (var key in m_ResendPacket.Keys.ToList()) {
                var target = m_ResendPacket[key];
                if (target.PacketType == removeType) {
                    m_ResendPacket.Remove(key);
                }
            }
        }
    }

    /// <summary>
    /// Only MessagePack entries carry a model here, so raw JSON entries are never matched. The
    /// index advances only when nothing was removed, because RemoveAt shifts later entries down.
    /// </summary>
    public void RemoveReceivedPacketOfType(Type removeType)
    {
        lock (m_ReceivePacketQueue) {
            var i = 0;
            while (i < m_ReceivePacketQueue.Count) {
                var target = m_ReceivePacketQueue [i];
                var model = target.deserialized;
                if (model != null && model.GetType () == removeType) {
                    m_ReceivePacketQueue.RemoveAt (i);
                } else {
                    i++;
                }
            }
        }
    }

    /// <summary>
    /// Checks each frame while connected. Once 10 seconds pass without a message or pong, it raises
    /// UnexpectedDisconnected, and again each frame until traffic resumes or m_IsConnect turns
    /// false.
    /// </summary>
    private IEnumerator CoonectionWatchDog()
    {
        while (IsConnected())
        {
            double diffSeconds = (DateTime.Now - m_LastPacketReceivedTime).TotalSeconds;
            if (HeartbeatTimeout <= diffSeconds) {
                OnUnexpectedDisconnected(System.EventArgs.Empty);
            }
            yield return null;
        }
    }

    /// <summary>
    /// Drops repeats of promised packets: the sequence number is searched for in its type's ring
    /// buffer and, if absent, written at the cursor. Unpromised packets and types outside 0 to
    /// m_PacketTypeNum-2 always reach ReceivePacketAction.
    /// </summary>
    private void DoAction(Coop_Model_Base model)
    {
        bool isProcessed = false;
        int maxTypeId = m_PacketTypeNum - 2;
        if (model.p && 0 <= model.c && model.c <= maxTypeId)
        {
            int sequenceNo = model.sequence_no;
            AckLog ackQueue = m_ReceivedAck[model.c];
            for (int i = 0; i < ackQueue.receivedIds.Length; ++i) {
                if (ackQueue.receivedIds[i] == sequenceNo) {
                    isProcessed = true;
                    break;
                }
            }
            // sequenceNo に該当する ACK が無ければ、パケットを処理して ACK の配列に新規追加
            if (!isProcessed) {
                int idx = ackQueue.cursor;
                ackQueue.receivedIds[idx] = sequenceNo;
                ++ackQueue.cursor;
                // Example: with capacity 100 and cursor 99, the number goes into slot 99 and the
                // cursor wraps to 0, so the next entry overwrites the oldest.
                if (ackQueue.cursor >= ackQueue.receivedIds.Length) {
                    ackQueue.cursor = 0;
                }
            }
        }

        if (!isProcessed)
        {
            if (ReceivePacketAction != null)
            {
                ReceivePacketAction(model);
            }
        }
    }

    #endregion

    #region JSON_ENCODER_DECODER
    private string Serialize<T>(T model) where T : Coop_Model_Base
    {
        return Serialize(model, typeof(T));
    }

    /// <summary>
    /// Header fields are joined without separators and read back at fixed offsets.
    /// </summary>
    private string Serialize(Coop_Model_Base model, Type type)
    {
        /* ヘッダー作成開始 */
        string ver = PROTOCOL_VERSION;
        string header = string.Empty;
        header += m_fromId; // 送信元を追加
        header += model.to_user_id; // 送信先を追加
        header += (model.p) ? ("1") : ("0"); // プロミスをチェック
        // PadLeft gives a fixed 16-character field: -1 becomes 14 spaces followed by -1.
        header += model.sequence_no.ToString().PadLeft(16); // 通し番号を追加
        // With 32-character ids the header is 32+32+1+16 = 81 characters, written as the four hex
        // digits 0051.
        string head_length = header.Length.ToString("X4"); // ヘッダーの長さを取得
        string strJson = string.Empty;
        strJson += ver;
        strJson += head_length;
        strJson += header;
        // Packets to SERVER_TOKEN take the JSON branch even when useMsgPack is true.
        if (model.to_user_id != SERVER_TOKEN && useMsgPack) {
            strJson += " ";
            strJson += Convert.ToBase64String(BitConverter.GetBytes(model.c)); // packet_typeを文字列化
            strJson += Convert.ToBase64String (m_packer.Pack (model));
        } else {
            strJson += model.Serialize (type);
        }

        return strJson;
    }

    private T Deserialize<T>(string stream) where T : Coop_Model_Base, new()
    {
        return this.Deserialize<T>(stream, typeof(T));
    }
 
    /// <summary>
    /// Skips the 2-character version and 4-character length, then reads the 32-character sender and
    /// receiver ids, the 1-character promise flag and the 16-character sequence; everything after
    /// that is the JSON payload.
    /// </summary>
    private T Deserialize<T>(string stream, Type type) where T : Coop_Model_Base, new()
    {
        // ヘッダー解析
        int idx = 0;
        idx += 2;
        idx += 4;
        // 送信元
        int idn = 32;
        string fromId = stream.Substring(idx, idn);
        idx += idn;
        // 送信先
        string toId = stream.Substring(idx, idn);
        idx += idn;
        // promise
        string promise = stream.Substring(idx, 1);
        idx += 1;
        // sequence
        string sequence = stream.Substring(idx, 16);
        idx += 16;
        // payload
        string payload = stream.Substring(idx);

        T outp = JSONSerializer.Deserialize<T> (payload, type);
        outp.from_user_id = fromId;
        outp.to_user_id = toId;
        outp.p = promise == "1";
        // int.Parse accepts the leading spaces left by PadLeft under its default integer style.
        outp.sequence_no = int.Parse(sequence);
        return outp;
    }

    /// <summary>
    /// Uses the same fixed offsets as Deserialize and returns the fields without parsing the
    /// payload.
    /// </summary>
    private void GetHeader(string stream, out string fromId, out string toId, out string promise, out string sequence, out string payload)
    {
        int idx = 0;
        idx += 2;
        idx += 4;
        // 送信元
        int idn = 32;
        fromId = stream.Substring(idx, idn);
        idx += idn;
        // 送信先
        toId = stream.Substring(idx, idn);
        idx += idn;
        // promise
        promise = stream.Substring(idx, 1);
        idx += 1;
        // sequence
        sequence = stream.Substring(idx, 16);
        idx += 16;
        // payload
        payload = stream.Substring(idx);
    }
    #endregion
    /// <summary>
    /// Resets the watchdog's reference time to now.
    /// </summary>
    public void ClearLastPacketReceivedTime()
    {
        m_LastPacketReceivedTime = DateTime.Now;
    }

    private IEnumerator PostErrorDataToServer(){
        yield return null;
    }
    private bool m_ErrorCheck {
        get {
            return false;
        }
    }
    #region debug
    /// <summary>
    /// Counts sent packets per packet type; the callers reach it only when sentPacketInspection is
    /// true.
    /// </summary>
    private void AddSentPacketMap(int packetType) {
        if (sentPacketNumMap.ContainsKey (packetType)) {
            sentPacketNumMap [packetType] = sentPacketNumMap [packetType] + 1;
        } else {
            sentPacketNumMap [packetType] = 1;
        }
    }

    /// <summary>
    /// Counts ACKs sent, keyed by the type of the packet being acknowledged.
    /// </summary>
    private void AddResentPacketMap(int packetType) {
        if (sentAckNumMap.ContainsKey (packetType)) {
            sentAckNumMap [packetType] = sentAckNumMap [packetType] + 1;
        } else {
            sentAckNumMap [packetType] = 1;
        }
    }

    private bool sentPacketInspection {
        get {
            return false;
        }
    }

    /// <summary>
    /// Returns an empty string unless inspection is on; otherwise it returns TYPE:count pairs
    /// joined by commas, with sent counts and ACK counts separated by '|'.
    /// </summary>
    public string GeneratePacketInspection() {
        if (!sentPacketInspection) {
            return string.Empty;
        }
        var listSend = new List<string> ();
        foreach (int packetType in sentPacketNumMap.Keys) {
            listSend.Add (((PACKET_TYPE)packetType).ToString () + ":" + sentPacketNumMap [packetType]);
        }
        var listRecv = new List<string> ();
        foreach (int packetType in sentAckNumMap.Keys) {
            listRecv.Add (((PACKET_TYPE)packetType).ToString () + ":" + sentAckNumMap [packetType]);
        }
        return string.Join (",", listSend.ToArray ()) + "|" + string.Join (",", listRecv.ToArray ());
    }

    #endregion
}
