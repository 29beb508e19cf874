using System;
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
    const string EntryFile = "c347e2f1c99fe32d7eb6c7b4735facd2/64fea43893b845d96ac6cb974b3a5d23.lu";
    readonly Dictionary<string, byte[]> files = new Dictionary<string, byte[]>();
    readonly HttpListener listener = new HttpListener();
    readonly int port;

    // A resource server on loopback, serving files by path and ignoring the query.
    public HotUpdateTests()
    {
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
                try { context = listener.GetContext(); } catch (HttpListenerException) { return; }
                byte[] body;
                context.Response.StatusCode = files.TryGetValue(context.Request.Url.AbsolutePath, out body) ? 200 : 404;
                context.Response.OutputStream.Write(body ?? new byte[0]);
                context.Response.Close();
            }
        }) { IsBackground = true }.Start();
        Application.version = "1.0.0";
        UpdateMgr.Instance.clearInfo();
    }

    public void Dispose() { listener.Close(); }

    static string Bin(string text) { return string.Join(" ", Encoding.ASCII.GetBytes(text)); }

    static string Md5(byte[] data) { return Convert.ToHexString(MD5.HashData(data)).ToLowerInvariant(); }

    static string VersionList(byte[] entry, string md5 = null)
    {
        return Bin("{\"version_list\":[{\"n\":\"" + EntryFile + "\",\"m\":\"" + (md5 ?? Md5(entry)) + "\",\"s\":" + entry.Length + "}]}");
    }

    // The bundled version 1, and version 2 on the server with a newer entry script.
    void Publish(string minimum = "1.0.0.0", bool corrupt = false)
    {
        byte[] bundled = TestGame.Sign(TestGame.Hooks + "\nversion = 1");
        byte[] newer = TestGame.Sign(TestGame.Hooks + "\nversion = 2");
        Directory.CreateDirectory(TestGame.ReadOnly + "/v3");
        Directory.CreateDirectory(TestGame.ReadOnly + "/info");
        File.WriteAllText(TestGame.ReadOnly + "/v3/m_v_d", Bin("1.0.0.0|1|b"));
        File.WriteAllText(TestGame.ReadOnly + "/info/vjbin", VersionList(bundled));
        files["/d/ios_res/v3/m_v_d"] = Encoding.ASCII.GetBytes(Bin(minimum + "|2|r"));
        files["/d/ios_res/info/vjbinr"] = Encoding.ASCII.GetBytes(VersionList(newer));
        files["/d/ios_res/" + EntryFile + Md5(newer)] = corrupt ? TestGame.Sign("tampered") : newer;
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
        Assert.Equal(2L, TestGame.Lua("return version"));
        Assert.Equal(Bin("1.0.0.0|2|r"), File.ReadAllText(TestGame.Write + "/v3/m_v_d"));
    }

    [Fact]
    public void ADownloadWhoseMd5DoesNotMatchIsNotSaved()
    {
        TestGame.Start(TestGame.Config(host: "127.0.0.1:" + port));
        Publish(corrupt: true);
        List<PROGRESS_TAG> tags = new List<PROGRESS_TAG>();
        UpdateMgr.Instance.startUpdate((tag, figures) => tags.Add(tag), tags.Add);
        FramesUntil(() => tags.Contains(PROGRESS_TAG.UpdatePregress));
        // The download reports its progress every frame until it has been checked and refused.
        int reported = -1;
        FramesUntil(() =>
        {
            bool quiet = tags.Count == reported;
            reported = tags.Count;
            return quiet;
        });

        Assert.DoesNotContain(PROGRESS_TAG.UpdateOk, tags);
        Assert.False(File.Exists(TestGame.Write + "/" + EntryFile));
    }

    [Fact]
    public void AnAppOlderThanTheMinimumMustReinstall()
    {
        TestGame.Start(TestGame.Config(host: "127.0.0.1:" + port));
        Publish(minimum: "1.0.1");
        List<PROGRESS_TAG> tags = new List<PROGRESS_TAG>();
        UpdateMgr.Instance.startUpdate((tag, figures) => tags.Add(tag), tags.Add);
        FramesUntil(() => tags.Count > 1);

        Assert.Equal(new[] { PROGRESS_TAG.CheckVersioning, PROGRESS_TAG.ReInstall }, tags);
    }

    [Fact]
    public void ADifferentInstallWipesTheDownloadedFolders()
    {
        TestGame.Start(TestGame.Config(host: "127.0.0.1:" + port));
        Publish();
        File.WriteAllText(TestGame.Write + "/_inst", "an older install");
        TestGame.WriteLua(TestGame.Write, "c347e2f1c99fe32d7eb6c7b4735facd2.old", "");
        Directory.CreateDirectory(TestGame.Write + "/info");

        List<PROGRESS_TAG> completed = new List<PROGRESS_TAG>();
        UpdateMgr.Instance.startUpdate((tag, figures) => { }, completed.Add);

        Assert.False(Directory.Exists(TestGame.Write + "/c347e2f1c99fe32d7eb6c7b4735facd2"));
        Assert.False(Directory.Exists(TestGame.Write + "/info"));
        Assert.Equal(Bin("1.0.0.0|1|b"), File.ReadAllText(TestGame.Write + "/_inst"));
        // The rest of the update would download into those folders: it is let end after the checks.
        FramesUntil(() => completed.Count > 0);
        Assert.Equal(new[] { PROGRESS_TAG.UpdateOk }, completed);
    }
}
