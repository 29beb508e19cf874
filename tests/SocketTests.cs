/*
 * Runs socket clients against real TCP listeners on loopback, both from Lua and from C#. Messages
 * on the wire are framed with a 4-byte big-endian length. Clients are registered with
 * XSocketManager, and their callbacks fire while frames or updateProcess calls pump it. The tests
 * cover a full exchange and close, a refused connection, and clients removed before they are
 * processed.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Core.Net;
using XSocket;
using Xunit;

public class SocketTests
{
    /// <summary>
    /// The loop stops at 200 frames 5 ms apart, so a missing event ends the wait instead of hanging
    /// the test.
    /// </summary>
    static void Frames(Func<bool> done)
    {
        for (int i = 0; i < 200 && !done(); i++)
        {
            TestGame.Frame();
            Thread.Sleep(5);
        }
    }

    /// <summary>
    /// HostToNetworkOrder makes the length big-endian on any host. For example, "hello" becomes 00
    /// 00 00 05 followed by its 5 bytes, 9 bytes in all.
    /// </summary>
    static byte[] Frame(string text)
    {
        byte[] body = Encoding.UTF8.GetBytes(text);
        byte[] frame = new byte[4 + body.Length];
        BitConverter.GetBytes(IPAddress.HostToNetworkOrder(body.Length)).CopyTo(frame, 0);
        body.CopyTo(frame, 4);
        return frame;
    }

    /// <summary>
    /// Each callback records its event name in the given list, so a test can tell which client's
    /// callbacks ran; the client is connected but not registered here.
    /// </summary>
    static Client Connect(int port, List<string> events)
    {
        XSocketHandle handle = new XSocketHandle();
        handle.setSocketCallBack(id => events.Add("connect"), id => events.Add("close"), id => events.Add("error"));
        handle.setSocketReceive(p => events.Add("receive"));
        XSocketProcess process = new XSocketProcess();
        process.handler = handle;
        Client client = new Client(process);
        client.connect("127.0.0.1", port);
        return client;
    }

    [Fact]
    public void ALuaClientConnectsReceivesSendsBackAndSeesTheClose()
    {
        TestGame.Start();
        TcpListener server = new TcpListener(IPAddress.Loopback, 0);
        server.Start();
        TestGame.Lua(@"events = {}
            local h = CS.XSocket.XSocketHandle()
            h:setSocketCallBack(function(id) connected = id; table.insert(events, 'connect') end,
                function(id) table.insert(events, 'close') end, function(id) table.insert(events, 'error') end)
            h:setSocketReceive(function(p) received = p.body; table.insert(events, 'receive') end)
            local process = CS.XSocket.XSocketProcess()
            process.handler = h
            client = CS.Core.Net.Client(process)
            client:connect('127.0.0.1', " + ((IPEndPoint)server.LocalEndpoint).Port + @")
            CS.XSocketManager.Instance:addClient(client)");
        Socket peer = server.AcceptSocket();
        peer.Send(Frame("hello"));
        // The receive callback sets the Lua global received to the body of the first frame.
        Frames(() => TestGame.Lua("return received") != null);

        Assert.Equal(TestGame.Lua("return client.SocketID"), TestGame.Lua("return connected"));
        Assert.Equal("hello", Encoding.UTF8.GetString((byte[])TestGame.Lua("return received")));
        // The received body is sent back in a Package, and the peer should read the same 9-byte
        // frame it sent.
        TestGame.Lua("client:send(CS.Core.Net.Package(received))");
        byte[] echo = new byte[9];
        // Receive can return fewer bytes than asked for, so it is called until all 9 have arrived.
        for (int got = 0; got < echo.Length;)
            got += peer.Receive(echo, got, echo.Length - got, SocketFlags.None);
        Assert.Equal(Frame("hello"), echo);

        peer.Close();
        // Closing the peer should add 'close' as the third event.
        Frames(() => (long)TestGame.Lua("return #events") == 3);
        Assert.Equal("connect receive close", TestGame.Lua("return table.concat(events, ' ')"));
        server.Stop();
    }

    [Fact]
    public void ARefusedConnectionGivesAnError()
    {
        // The port is taken and then released, so nothing listens on it and the connection is
        // refused.
        TcpListener closed = new TcpListener(IPAddress.Loopback, 0);
        closed.Start();
        int port = ((IPEndPoint)closed.LocalEndpoint).Port;
        closed.Stop();
        List<string> events = new List<string>();
        XSocketManager.Instance.addClient(Connect(port, events));
        Frames(() => events.Count > 0);

        Assert.Equal(new[] { "error" }, events);
    }

    [Fact]
    public void ClientsDeletedWithTheirAddOrClearedAreNeverProcessed()
    {
        TcpListener server = new TcpListener(IPAddress.Loopback, 0);
        server.Start();
        int port = ((IPEndPoint)server.LocalEndpoint).Port;
        // Separate lists show which of the three clients, if any, had callbacks run.
        List<string> deleted = new List<string>(), cleared = new List<string>(), kept = new List<string>();
        Client c = Connect(port, deleted);
        XSocketManager.Instance.addClient(c);
        XSocketManager.Instance.deleteClient(c);
        XSocketManager.Instance.addClient(Connect(port, cleared));
        XSocketManager.Instance.updateProcess();
        XSocketManager.Instance.clearInfo();
        XSocketManager.Instance.addClient(Connect(port, kept));
        // No game is started here, so the manager is driven directly with up to 100 updates 5 ms
        // apart.
        for (int i = 0; i < 100 && kept.Count == 0; i++)
        {
            XSocketManager.Instance.updateProcess();
            Thread.Sleep(5);
        }

        Assert.Equal(new[] { "connect" }, kept);
        Assert.Empty(deleted);
        Assert.Empty(cleared);
        server.Stop();
    }
}
