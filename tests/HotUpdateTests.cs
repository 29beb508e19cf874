/*
 * Runs the hot update against a real HTTP server on loopback that serves files kept in a
 * dictionary. Publish writes the bundled version 1 files into the read-only folder and puts
 * version 2 on the server. Each test either starts the game with a HotUpdater object or calls
 * UpdateMgr.startUpdate directly, then pumps frames until the update ends. Tests can queue bad
 * first answers for a path, and every requested path is recorded, so retries and skipped requests
 * can be checked.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using HotUpdate;
using UnityEngine;
using Xunit;

public class HotUpdateTests : IDisposable
{
    /// <summary>
    /// This is the entry script's path under the resource roots; the server stores it with the
    /// file's md5 appended, as Publish shows.
    /// </summary>
    const string EntryFile = "c347e2f1c99fe32d7eb6c7b4735facd2/64fea43893b845d96ac6cb974b3a5d23.lu";
    readonly Dictionary<string, byte[]> files = new Dictionary<string, byte[]>();
    // Answers given in turn before a path's file, null answering 404; and every path asked for.
    readonly Dictionary<string, Queue<byte[]>> firstAnswers = new Dictionary<string, Queue<byte[]>>();
    /// <summary>
    /// A ConcurrentQueue is used because the server thread adds to it while the test thread reads
    /// it.
    /// </summary>
    readonly ConcurrentQueue<string> asked = new ConcurrentQueue<string>();
    readonly HttpListener listener = new HttpListener();
    readonly int port;

    // A resource server on loopback, serving files by path and ignoring the query.
    public HotUpdateTests()
    {
        // Binding to port 0 lets the OS pick a free port; it is freed again so the HttpListener
        // can take it.
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        listener.Start();
        new Thread(() =>
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                // Dispose closes the listener, which makes GetContext throw; the thread then
                // returns.
                try { context = listener.GetContext(); } catch (HttpListenerException) { return; }
                string path = context.Request.Url.AbsolutePath;
                asked.Enqueue(path);
                byte[] body;
                Queue<byte[]> first;
                // Queued answers come first. A null entry sets found to false, so it answers 404,
                // and a byte array answers 200 with that body. Once the queue is empty the stored
                // file is served, or a 404 if there is none. For example, the queue {null,
                // errorPage} answers 404, then errorPage, then the real file.
                bool found = firstAnswers.TryGetValue(path, out first) && first.Count > 0 ? (body = first.Dequeue()) != null : files.TryGetValue(path, out body);
                context.Response.StatusCode = found ? 200 : 404;
                context.Response.OutputStream.Write(body ?? new byte[0]);
                context.Response.Close();
            }
        }) { IsBackground = true }.Start();
        // Each test starts from app version 1.0.0 and clears the update state an earlier test left
        // in the singleton.
        Application.version = "1.0.0";
        UpdateMgr.Instance.clearInfo();
    }

    public void Dispose() { listener.Close(); }

    /// <summary>
    /// Writes text as space-separated decimal byte values, the form the version files are stored
    /// in. For example, "1|" becomes "49 124".
    /// </summary>
    static string Bin(string text) { return string.Join(" ", Encoding.ASCII.GetBytes(text)); }

    static string Md5(byte[] data) { return Convert.ToHexString(MD5.HashData(data)).ToLowerInvariant(); }

    /// <summary>
    /// Builds a one-entry list holding the name (n), the lowercase md5 (m) and the byte size (s).
    /// Passing md5 puts a hash in the list that differs from the file's own.
    /// </summary>
    static string VersionList(byte[] entry, string md5 = null)
    {
        return Bin("{\"version_list\":[{\"n\":\"" + EntryFile + "\",\"m\":\"" + (md5 ?? Md5(entry)) + "\",\"s\":" + entry.Length + "}]}");
    }

    // The bundled version 1, and version 2 on the server with a newer entry script, which it returns.
    byte[] Publish(string minimum = "1.0.0.0")
    {
        byte[] bundled = TestGame.Sign(TestGame.Hooks + "\nversion = 1");
        byte[] newer = TestGame.Sign(TestGame.Hooks + "\nversion = 2");
        Directory.CreateDirectory(TestGame.ReadOnly + "/v3");
        Directory.CreateDirectory(TestGame.ReadOnly + "/info");
        // The first field is the minimum app version, which the reinstall test raises, and the
        // second is the resource version number.
        File.WriteAllText(TestGame.ReadOnly + "/v3/m_v_d", Bin("1.0.0.0|1|b"));
        File.WriteAllText(TestGame.ReadOnly + "/info/vjbin", VersionList(bundled));
        // Server copies are Bin text turned into ASCII bytes. The server's list lives at vjbinr,
        // while the read-only copy is vjbin.
        files["/d/ios_res/v3/m_v_d"] = Encoding.ASCII.GetBytes(Bin(minimum + "|2|r"));
        files["/d/ios_res/info/vjbinr"] = Encoding.ASCII.GetBytes(VersionList(newer));
        // The server only has the entry file under its name followed by its md5, so the update
        // must ask for it by that name.
        files["/d/ios_res/" + EntryFile + Md5(newer)] = newer;
        return newer;
    }

    void StartWithHotUpdate()
    {
        GameObject hotUpdateGO = new GameObject("HotUpdate");
        hotUpdateGO.SetActive(false);
        hotUpdateGO.AddComponent<HotUpdater>();
        TestGame.Start(TestGame.Config(host: "127.0.0.1:" + port), hotUpdateGO, () => Publish());
    }

    void FramesUntil(Func<bool> done)
    {
        // The loop stops at 300 frames 10 ms apart (about 3 s), so a failed update ends the wait
        // instead of hanging the test.
        for (int i = 0; i < 300 && !done(); i++)
        {
            TestGame.Frame();
            Thread.Sleep(10);
        }
    }

    [Fact]
    public void UpdateDownloadsTheNewEntryScriptThenEntersTheGame()
    {
        StartWithHotUpdate();
        FramesUntil(() => CsMain.Instance.isStart);

        Assert.True(CsMain.Instance.isStart);
        // Lua numbers come back as long, so 2L shows the downloaded version 2 script is the one
        // running.
        Assert.Equal(2L, TestGame.Lua("return version"));
        Assert.Equal(Bin("1.0.0.0|2|r"), File.ReadAllText(TestGame.Write + "/v3/m_v_d"));
    }

    List<PROGRESS_TAG> UpdateUntilItEnds()
    {
        List<PROGRESS_TAG> completed = new List<PROGRESS_TAG>();
        // Progress reports are ignored; the completion callback adds the final tag, which ends the
        // wait.
        UpdateMgr.Instance.startUpdate((tag, figures) => { }, completed.Add);
        FramesUntil(() => completed.Count > 0);
        return completed;
    }

    [Fact]
    public void ADownloadWhoseMd5DoesNotMatchIsNotSavedButAskedForAgain()
    {
        TestGame.Start(TestGame.Config(host: "127.0.0.1:" + port));
        byte[] newer = Publish();
        // The first answer for the entry file is a signed script whose md5 is not the listed one.
        // The test expects it to be rejected and the real file to be asked for again and saved.
        firstAnswers["/d/ios_res/" + EntryFile + Md5(newer)] = new Queue<byte[]>(new[] { TestGame.Sign("tampered") });

        Assert.Equal(new[] { PROGRESS_TAG.UpdateOk }, UpdateUntilItEnds());
        Assert.Equal(newer, File.ReadAllBytes(TestGame.Write + "/" + EntryFile));
    }

    [Fact]
    public void BadAnswersForTheVersionAndItsListAreAskedForAgain()
    {
        TestGame.Start(TestGame.Config(host: "127.0.0.1:" + port));
        Publish();
        AppConst.miniVersion = "1.0.0.0"; // as an earlier update in this run left it
        byte[] errorPage = Encoding.ASCII.GetBytes("<html>error</html>");
        // The version file is first answered with only two fields and then with an HTML page. The
        // server list first gets a 404 and then the same page, and only then the real file.
        firstAnswers["/d/ios_res/v3/m_v_d"] = new Queue<byte[]>(new[] { Encoding.ASCII.GetBytes(Bin("1.0.0.0|2")), errorPage });
        firstAnswers["/d/ios_res/info/vjbinr"] = new Queue<byte[]>(new[] { null, errorPage });

        Assert.Equal(new[] { PROGRESS_TAG.UpdateOk }, UpdateUntilItEnds());
        Assert.Equal(Bin("1.0.0.0|2|r"), File.ReadAllText(TestGame.Write + "/v3/m_v_d"));
        // No list is asked for under a version that was not read.
        Assert.DoesNotContain("/d/ios_res/info/vjbin", asked);
    }

    [Fact]
    public void AnAppOlderThanTheMinimumMustReinstall()
    {
        TestGame.Start(TestGame.Config(host: "127.0.0.1:" + port));
        // A minimum of 1.0.1 is above the 1.0.0 app version set in the constructor.
        Publish(minimum: "1.0.1");
        List<PROGRESS_TAG> tags = new List<PROGRESS_TAG>();
        UpdateMgr.Instance.startUpdate((tag, figures) => tags.Add(tag), tags.Add);
        // Progress and completion tags go into the same list, so the wait ends once two tags have
        // arrived.
        FramesUntil(() => tags.Count > 1);

        Assert.Equal(new[] { PROGRESS_TAG.CheckVersioning, PROGRESS_TAG.ReInstall }, tags);
    }

    [Fact]
    public void ADifferentInstallWipesTheDownloadedFolders()
    {
        TestGame.Start(TestGame.Config(host: "127.0.0.1:" + port));
        Publish();
        // A marker whose text differs from the bundled version file counts as a different install.
        // Afterwards the marker holds the bundled version text.
        File.WriteAllText(TestGame.Write + "/_inst", "an older install");
        // The dotted name places a file inside the entry script's folder, so that folder exists
        // before the update runs.
        TestGame.WriteLua(TestGame.Write, "c347e2f1c99fe32d7eb6c7b4735facd2.old", "");
        Directory.CreateDirectory(TestGame.Write + "/info");

        List<PROGRESS_TAG> completed = new List<PROGRESS_TAG>();
        UpdateMgr.Instance.startUpdate((tag, figures) => { }, completed.Add);

        // These checks run right after startUpdate, with no frames in between, so the wipe and the
        // marker write happen inside that call.
        Assert.False(Directory.Exists(TestGame.Write + "/c347e2f1c99fe32d7eb6c7b4735facd2"));
        Assert.False(Directory.Exists(TestGame.Write + "/info"));
        Assert.Equal(Bin("1.0.0.0|1|b"), File.ReadAllText(TestGame.Write + "/_inst"));
        // The rest of the update would download into those folders: it is let end after the checks.
        FramesUntil(() => completed.Count > 0);
        Assert.Equal(new[] { PROGRESS_TAG.UpdateOk }, completed);
    }
}
