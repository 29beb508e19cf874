/*
 * Starts the game under test against a fresh, throwaway device layout and drives it frame by
 * frame. Start stops any running game, points the read-only and writable paths at new temp
 * folders, publishes the public half of the in-process key as CsMain.PUBLIC_KEY, writes the signed
 * HotConfig and entry modules, then creates CsStart and runs one frame. Sign and WriteLua produce
 * the signed files; Lua only works once Start has created the environment.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

/// <summary>
/// Plays the engine's part for a test: lays out a fresh device whose Lua files are signed with a key
/// the tests make, and starts the game through CsStart on the first frame.
/// </summary>
static class TestGame
{
    public const string Entry = "c347e2f1c99fe32d7eb6c7b4735facd2.64fea43893b845d96ac6cb974b3a5d23";
    /// <summary>
    /// Each hook stores its input in a Lua global that tests can read back through Lua: frames
    /// counts update_lua calls.
    /// </summary>
    public const string Hooks = @"frames = 0
function update_lua(dt) frames = frames + 1 end
function lateupdate_lua(dt) late = dt end
function onapplicationfocus_lua(focus) focused = focus end
function onapplicationpause_lua(pause) paused = pause end";

    /// <summary>
    /// One key per process, shared by every test. Its 1024 bits make each signature 128 bytes.
    /// </summary>
    static readonly RSACryptoServiceProvider key = new RSACryptoServiceProvider(1024);
    public static string ReadOnly, Write;

    public static string Config(string host = "127.0.0.1:1", string sdkIds = "f_id = 'fid', a_to = 'ato', h_id = 'hid'", bool isDebug = false, string gameID = "game001")
    {
        // With the defaults this yields "_GAME_ID = 'game001'" and "isDebug = false"; ToLower is
        // needed because bool.ToString gives "False".
        return "_GAME_ID = '" + gameID + "'\n_GAME_CHANNEL = 'test'\n_h_c_ = { h = '" + host + "', d = 'd', u = 'redirect' }\n"
            + "_t_s_ = { " + sdkIds + ", isDebug = " + isDebug.ToString().ToLower() + " }";
    }

    public static void Start(string hotConfig = null, GameObject hotUpdateGO = null, Action layOut = null)
    {
        CsMain.Instance.stopGame();
        // New empty folders on every Start, so no files carry over from an earlier test.
        ReadOnly = Directory.CreateTempSubdirectory().FullName;
        Write = Directory.CreateTempSubdirectory().FullName;
        Application.streamingAssetsPath = ReadOnly;
        Application.persistentDataPath = Write;
        CsMain.PUBLIC_KEY = Convert.ToBase64String(key.ExportCspBlob(false));
        WriteLua(ReadOnly, "HotConfig", hotConfig ?? Config());
        WriteLua(ReadOnly, Entry, Hooks);
        // Runs after the standard modules exist and before CsStart is created, so a test can add
        // or overwrite files.
        layOut?.Invoke();
        CsStart start = new GameObject("CsStart").AddComponent<CsStart>();
        start.startCanvas = new GameObject("StartCanvas");
        start.hotUpdateGO = hotUpdateGO;
        Frame();
    }

    public static void Frame(int count = 1)
    {
        // Each step is a fixed 1/30 s, so Frame(12) advances 0.4 s.
        for (int i = 0; i < count; i++)
            Engine.Frame(1f / 30);
    }

    public static byte[] Sign(string text)
    {
        byte[] data = Encoding.UTF8.GetBytes(text);
        byte[] signature = key.SignData(data, HashAlgorithmName.SHA1, RSASignaturePadding.Pkcs1);
        // Layout is the signature followed by the UTF-8 text; signing "x" gives 128 + 1 = 129
        // bytes.
        byte[] all = new byte[signature.Length + data.Length];
        signature.CopyTo(all, 0);
        data.CopyTo(all, signature.Length);
        return all;
    }

    public static string WriteLua(string dir, string module, string text)
    {
        // Dots become folders: module "a.b" under dir d is written to d/a/b.lu.
        string path = Path.Combine(dir, module.Replace('.', '/') + ".lu");
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllBytes(path, Sign(text));
        return path;
    }

    public static object Lua(string chunk)
    {
        object[] results = CsMain.Instance.luaEnv.DoString(chunk);
        // DoString returns every value the chunk returns; only the first is kept, and a chunk that
        // returns nothing gives null.
        return results.Length > 0 ? results[0] : null;
    }
}
