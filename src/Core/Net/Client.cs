/*
 * Frames TCP messages as a 4-byte big-endian length followed by that many body bytes. connect
 * starts a background thread that connects and then reads frames in a loop. That thread queues
 * each connection, package, close and error on the NIprocess, so the handler sees them only when
 * the main thread drains it. send writes from the caller's thread. The volatile closed flag is
 * shared by both threads: once close or fail has set it, the other returns without reporting.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using XPackage;

namespace Core.Net
{
    public class Event
    {
        public enum Type
        {
            CONNECT,
            CLOSE,
            ERROR
        }
    }

    /// <summary>
    /// One message on the wire: the body's length as 4 bytes in network byte order, then the body.
    /// </summary>
    public class Package
    {
        public byte[] body;

        public Package(byte[] body)
        {
            this.body = body;
        }
    }

    /// <summary>
    /// A TCP client. Its socket thread connects and receives without blocking the frame, and queues
    /// what happens on Handle, which hands it on in the frame.
    /// </summary>
    public class Client
    {
        /// <summary>
        /// Shared by all clients; Interlocked numbers them 1, 2, 3 in creation order, even across
        /// threads.
        /// </summary>
        private static int lastSocketID = 0;

        private readonly TcpClient tcp = new TcpClient();
        private NetworkStream stream;
        private volatile bool closed = false;

        public int SocketID { get; private set; }
        public NIprocess Handle { get; private set; }

        public Client(NIprocess handle)
        {
            SocketID = Interlocked.Increment(ref lastSocketID);
            Handle = handle;
        }

        public void connect(string host, int port)
        {
            new Thread(() => run(host, port)) { IsBackground = true }.Start();
        }

        public void send(Package p)
        {
            try
            {
                // The lock keeps one package's length and body together when threads send at once.
                lock (tcp)
                {
                    // stream is set by the socket thread only after connecting, so sends belong
                    // after CONNECT. A 300-byte body goes out as 00 00 01 2C.
                    stream.Write(BitConverter.GetBytes(IPAddress.HostToNetworkOrder(p.body.Length)), 0, 4);
                    stream.Write(p.body, 0, p.body.Length);
                }
            }
            catch (Exception e) when (e is IOException || e is ObjectDisposedException)
            {
                fail(e);
            }
        }

        public void close()
        {
            if (closed)
                return;
            closed = true;
            tcp.Close();
            Handle.PushEvent(this, Event.Type.CLOSE, 0);
        }

        private void run(string host, int port)
        {
            try
            {
                tcp.Connect(host, port);
                stream = tcp.GetStream();
            }
            catch (SocketException e)
            {
                fail(e);
                return;
            }
            Handle.PushEvent(this, Event.Type.CONNECT, 0);
            try
            {
                byte[] head = new byte[4];
                // readAll returns false when the peer ends the stream, even partway through a
                // header or body; the loop then ends in close, which reports CLOSE.
                while (readAll(head))
                {
                    // A header of 0 gives an empty body, which readAll accepts at once, so an
                    // empty package is still queued.
                    byte[] body = new byte[IPAddress.NetworkToHostOrder(BitConverter.ToInt32(head, 0))];
                    if (!readAll(body))
                        break;
                    Handle.PushPackage(new Package(body));
                }
                close();
            }
            catch (Exception e) when (e is IOException || e is ObjectDisposedException)
            {
                fail(e);
            }
        }

        private bool readAll(byte[] buffer)
        {
            int got = 0;
            while (got < buffer.Length)
            {
                int n = stream.Read(buffer, got, buffer.Length - got);
                if (n <= 0)
                    return false;
                got += n;
            }
            return true;
        }

        // Our own close also ends the socket thread's read; that is no error.
        private void fail(Exception e)
        {
            if (closed)
                return;
            // The code comes from a SocketException, whether thrown directly or wrapped in an
            // IOException; others, such as ObjectDisposedException, report -1.
            SocketException socketError = (e as SocketException) ?? (e.InnerException as SocketException);
            Handle.PushEvent(this, Event.Type.ERROR, socketError != null ? socketError.ErrorCode : -1);
            closed = true;
            tcp.Close();
        }
    }
}
