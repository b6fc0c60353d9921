// Stand-in for Smack's file transfer (org.jivesoftware.smackx.filetransfer) as 004 uses it: a file is offered by
// stream initiation (XEP-0096) and, once the receiver accepts, sent in-band (XEP-0047: base64 blocks in IQs) through
// the server, so no proxy or upload service is needed.
using System.Collections.Concurrent;
using System.Xml.Linq;
using org.jivesoftware.smack;
using org.jivesoftware.smack.packet;
using org.jivesoftware.smack.tcp;
using org.jxmpp.jid;

namespace org.jivesoftware.smackx.filetransfer
{
    public interface FileTransferListener
    {
        void fileTransferRequest(FileTransferRequest request);
    }

    public static class FileTransferNegotiator
    {
        /// <summary>Offer in-band bytestreams only. The stand-in has no other stream method: it offers them either way.</summary>
        public static bool IBB_ONLY;
    }

    public abstract class FileTransfer
    {
        public sealed class Status : java.lang.Enum
        {
            public static readonly Status error = new(nameof(error), 0);
            public static readonly Status initial = new(nameof(initial), 1);
            public static readonly Status negotiating_transfer = new(nameof(negotiating_transfer), 2);
            public static readonly Status refused = new(nameof(refused), 3);
            public static readonly Status negotiating_stream = new(nameof(negotiating_stream), 4);
            /// <summary>
            /// Nothing in this stub ever sets negotiated: both outgoing and incoming transfers go
            /// from negotiating_stream straight to in_progress. Smack's transfers pass through
            /// negotiated once the stream is set up, so a caller waiting for negotiated here never
            /// sees it.
            /// </summary>
            public static readonly Status negotiated = new(nameof(negotiated), 5);
            public static readonly Status in_progress = new(nameof(in_progress), 6);
            public static readonly Status complete = new(nameof(complete), 7);
            public static readonly Status cancelled = new(nameof(cancelled), 8);

            private Status(string name, int ordinal) : base(name, ordinal) { }
        }

        internal static readonly XNamespace Ibb = "http://jabber.org/protocol/ibb";
        internal const int BlockSize = 4096;

        private volatile Status _status = Status.initial;
        private java.lang.Exception _exception;
        private long _amountWritten;

        private protected FileTransfer(FileTransferManager manager, Jid peer, string streamId)
        {
            Manager = manager;
            Peer = peer;
            StreamId = streamId;
        }

        private protected FileTransferManager Manager { get; }

        private protected Jid Peer { get; }

        private protected string StreamId { get; }

        private protected long Size { get; set; }

        public Status getStatus() => _status;

        public java.lang.Exception getException() => _exception;

        public long getFileSize() => Size;

        /// <summary>The part of the file moved so far, from 0 to 1.</summary>
        public double getProgress() => Size > 0 ? (double)Interlocked.Read(ref _amountWritten) / Size : 0;

        public bool isDone() => _status == Status.complete || _status == Status.cancelled || _status == Status.error || _status == Status.refused;

        public virtual void cancel() => SetStatus(Status.cancelled);

        private protected void SetStatus(Status status)
        {
            if (!isDone())
            {
                _status = status;
            }
        }

        private protected void AddAmount(long bytes) => Interlocked.Add(ref _amountWritten, bytes);

        private protected void Fail(System.Exception exception)
        {
            _exception ??= exception as java.lang.Exception ?? new SmackException(exception.Message, exception);
            SetStatus(Status.error);
        }

        private protected IQ IbbRequest(string name, params object[] content) =>
            RawIQ.Request("set", Peer, new XElement(FileTransfer.Ibb + name, new XAttribute("sid", StreamId), content));
    }

    public sealed class OutgoingFileTransfer : FileTransfer
    {
        /// <summary>How long the receiver has to accept or refuse the offer.</summary>
        private const int ResponseTimeout = 60_000;

        internal OutgoingFileTransfer(FileTransferManager manager, EntityFullJid peer) : base(manager, peer, "jsi_" + Guid.NewGuid().ToString("N")) { }

        /// <summary>Offers the file and sends it in the background; the status tells how far it got.</summary>
        public void sendFile(java.io.File file, string description)
        {
            var info = new FileInfo(file.Path);
            Size = info.Length;
            SetStatus(Status.negotiating_transfer);
            Task.Run(() =>
            {
                try
                {
                    var reply = (RawIQ)Manager.Connection.SendIqAndWait(RawIQ.Request("set", Peer, FileTransferManager.Offer(StreamId, info, description)), ResponseTimeout);
                    string method = reply.Child?.Descendants(FileTransferManager.Data + "value").FirstOrDefault()?.Value;
                    if (method != Ibb.NamespaceName)
                    {
                        throw new SmackException("The receiver chose no stream method offered: " + method);
                    }

                    SetStatus(Status.negotiating_stream);
                    Manager.Connection.SendIqAndWait(IbbRequest("open", new XAttribute("block-size", BlockSize), new XAttribute("stanza", "iq")));
                    SetStatus(Status.in_progress);
                    using (var input = File.OpenRead(info.FullName))
                    {
                        var block = new byte[BlockSize];
                        int read;
                        for (ushort seq = 0; getStatus() == Status.in_progress && (read = input.Read(block)) > 0; seq++)
                        {
                            Manager.Connection.SendIqAndWait(IbbRequest("data", new XAttribute("seq", seq), Convert.ToBase64String(block, 0, read)));
                            AddAmount(read);
                        }
                    }

                    Manager.Connection.SendIqAndWait(IbbRequest("close"));
                    SetStatus(Status.complete);
                }
                catch (System.Exception e)
                {
                    Fail(e);
                }
            });
        }
    }

    public sealed class IncomingFileTransfer : FileTransfer
    {
        private readonly FileTransferRequest _request;
        private FileStream _output;
        private int _nextSeq;

        internal IncomingFileTransfer(FileTransferManager manager, FileTransferRequest request)
            : base(manager, request.getRequestor(), request.getStreamID())
        {
            _request = request;
            Size = request.Size;
        }

        /// <summary>Accepts the offer and writes what the sender sends into the file, in the background.</summary>
        public void receiveFile(java.io.File file)
        {
            SetStatus(Status.negotiating_stream);
            try
            {
                _output = new FileStream(file.Path, FileMode.Create, FileAccess.Write);
                Manager.Receive(StreamId, this);
                _request.Accept();
            }
            catch (System.Exception e)
            {
                Fail(e);
            }
        }

        public override void cancel()
        {
            base.cancel();
            Close();
            Manager.Connection.SendIq(IbbRequest("close"), _ => { });
        }

        /// <summary>An IBB request of the sender's, on the reader thread; false when it does not fit the stream.</summary>
        internal bool OnIbb(XElement request)
        {
            switch (request.Name.LocalName)
            {
                case "open":
                    SetStatus(Status.in_progress);
                    return true;
                case "data" when (int?)request.Attribute("seq") == _nextSeq && _output != null:
                    var bytes = Convert.FromBase64String(request.Value);
                    _output.Write(bytes);
                    AddAmount(bytes.Length);
                    _nextSeq = (_nextSeq + 1) % 65536;
                    return true;
                case "close":
                    Close();
                    if (getProgress() >= 1 || Size == 0)
                    {
                        SetStatus(Status.complete);
                    }
                    else
                    {
                        Fail(new SmackException("The sender closed the stream before the whole file came"));
                    }

                    return true;
                default:
                    Close();
                    Fail(new SmackException("Unexpected in-band data " + request.Name.LocalName));
                    return false;
            }
        }

        private void Close()
        {
            Manager.Receive(StreamId, null);
            _output?.Dispose();
            _output = null;
        }
    }

    public sealed class FileTransferRequest
    {
        private readonly FileTransferManager _manager;
        private readonly IQ _offer;
        private readonly string _fileName;
        private int _answered;

        internal FileTransferRequest(FileTransferManager manager, IQ offer, XElement si)
        {
            _manager = manager;
            _offer = offer;
            var file = si.Element(FileTransferManager.FileProfile + "file");
            _fileName = (string)file?.Attribute("name");
            Size = (long?)file?.Attribute("size") ?? 0;
            StreamId = (string)si.Attribute("id");
        }

        internal long Size { get; }

        private string StreamId { get; }

        public string getFileName() => _fileName;

        public string getStreamID() => StreamId;

        public Jid getRequestor() => _offer.getFrom();

        public IncomingFileTransfer accept() => new(_manager, this);

        /// <summary>Declines the offer: the sender gets a not-acceptable error.</summary>
        public void reject()
        {
            if (Interlocked.Exchange(ref _answered, 1) == 0)
            {
                _manager.Connection.sendStanza(RawIQ.Reply(_offer,
                    error: new StanzaError(StanzaError.Condition.not_acceptable, "cancel", "Offer Declined")));
            }
        }

        /// <summary>Tells the sender to go ahead in-band.</summary>
        internal void Accept()
        {
            if (Interlocked.Exchange(ref _answered, 1) == 0)
            {
                _manager.Connection.sendStanza(RawIQ.Reply(_offer, new XElement(FileTransferManager.Si + "si",
                    new XElement(FileTransferManager.FeatureNeg + "feature", new XElement(FileTransferManager.Data + "x", new XAttribute("type", "submit"),
                        new XElement(FileTransferManager.Data + "field", new XAttribute("var", "stream-method"),
                            new XElement(FileTransferManager.Data + "value", FileTransfer.Ibb.NamespaceName)))))));
            }
        }
    }

    public sealed class FileTransferManager
    {
        internal static readonly XNamespace Si = "http://jabber.org/protocol/si";
        internal static readonly XNamespace FileProfile = "http://jabber.org/protocol/si/profile/file-transfer";
        internal static readonly XNamespace FeatureNeg = "http://jabber.org/protocol/feature-neg";
        internal static readonly XNamespace Data = "jabber:x:data";

        private readonly Listeners<FileTransferListener> _listeners = new();
        private readonly ConcurrentDictionary<string, IncomingFileTransfer> _receiving = new();

        private FileTransferManager(XMPPTCPConnection connection)
        {
            Connection = connection;
            connection.SetRequestHandler(Si + "si", OnOffer);
            foreach (var name in new[] { "open", "data", "close" })
            {
                connection.SetRequestHandler(FileTransfer.Ibb + name, OnIbb);
            }
        }

        internal XMPPTCPConnection Connection { get; }

        public static FileTransferManager getInstanceFor(XMPPConnection connection) => connection.Tcp().Manager(tcp => new FileTransferManager(tcp));

        public void addFileTransferListener(FileTransferListener listener) => _listeners.Add(listener);

        public void removeFileTransferListener(FileTransferListener listener) => _listeners.Remove(listener);

        public OutgoingFileTransfer createOutgoingFileTransfer(EntityFullJid userId) =>
            new(this, userId ?? throw new ArgumentException("A full JID is needed to send a file"));

        internal void Receive(string streamId, IncomingFileTransfer transfer)
        {
            if (transfer == null)
            {
                _receiving.TryRemove(streamId, out _);
            }
            else
            {
                _receiving[streamId] = transfer;
            }
        }

        internal static XElement Offer(string streamId, FileInfo file, string description) =>
            new(Si + "si", new XAttribute("id", streamId), new XAttribute("mime-type", "application/octet-stream"),
                new XAttribute("profile", FileProfile.NamespaceName),
                new XElement(FileProfile + "file", new XAttribute("name", file.Name), new XAttribute("size", file.Length),
                    description == null ? null : new XElement(FileProfile + "desc", description)),
                new XElement(FeatureNeg + "feature", new XElement(Data + "x", new XAttribute("type", "form"),
                    new XElement(Data + "field", new XAttribute("var", "stream-method"), new XAttribute("type", "list-single"),
                        new XElement(Data + "option", new XElement(Data + "value", FileTransfer.Ibb.NamespaceName))))));

        /// <summary>An offer goes to the listeners, who accept or reject it later; with none it is declined at once.</summary>
        private IQ OnOffer(IQ offer)
        {
            var request = new FileTransferRequest(this, offer, ((RawIQ)offer).Child);
            if (_listeners.Items.Count == 0)
            {
                request.reject();
            }

            _listeners.Notify(Connection, listener => listener.fileTransferRequest(request));

            return null;
        }

        private IQ OnIbb(IQ request)
        {
            var child = ((RawIQ)request).Child;
            bool taken = _receiving.TryGetValue((string)child.Attribute("sid") ?? "", out var transfer) && transfer.OnIbb(child);
            return taken ? RawIQ.Reply(request) : RawIQ.Reply(request, error: new StanzaError(StanzaError.Condition.item_not_found));
        }
    }
}
