/*
 * Keeps live socket clients keyed by SocketID and pumps each client's handle on every
 * updateProcess call, which CsMain.Update makes each started frame. Additions and removals are
 * staged in side maps and applied after the pump loop, so the live map is not changed while it is
 * being enumerated.
 */
using System.Collections.Generic;
using Core;

/// <summary>
/// 用管理器维护所有的 socket
/// 1> 用一个map来包起所有的socket
/// 2> 为socket封装一个方便的api接口
/// </summary>
public class XSocketManager : PersistentSingleton<XSocketManager> {

    /// <summary>
    /// 存储所有正在连接的client
    /// 连接没有成功的客户端可能存储在其它地方
    /// 比如GetSocket
    /// </summary>
    Dictionary<int, Core.Net.Client> c_map = new Dictionary<int, Core.Net.Client>();

    /// <summary>
    /// Staged additions; a second add with the same SocketID before the next update replaces the
    /// first.
    /// </summary>
    Dictionary<int, Core.Net.Client> tmp_add_map = new Dictionary<int, Core.Net.Client>();

    Dictionary<int, Core.Net.Client> tmp_remove_map = new Dictionary<int, Core.Net.Client>();

    /// <summary>
    /// Swaps in empty maps, dropping every tracked and staged client without processing them.
    /// </summary>
    public override void clearInfo() {
        XDebug.Log("PersistentSingleton clearInfo: _sm_dont_XSocketManager");
        c_map = new Dictionary<int, Core.Net.Client>();
        tmp_add_map = new Dictionary<int, Core.Net.Client>();

        tmp_remove_map = new Dictionary<int, Core.Net.Client>();
    }

    public void addClient(Core.Net.Client c)
    {
        tmp_add_map[c.SocketID] = c;
    }

    public void deleteClient(Core.Net.Client c)
    {
        tmp_remove_map[c.SocketID] = c;
    }

    public void updateProcess()
    {
        foreach (Core.Net.Client c in c_map.Values)   // look up socket event and it~s package
        {
            c.Handle.Process();
        }

        // Clients added this frame are first pumped on the next call.
        foreach (Core.Net.Client c in tmp_add_map.Values)
        {
            c_map[c.SocketID] = c;
        }
        tmp_add_map.Clear();

        // Removals are applied after additions, so a client added and deleted before the same
        // update ends up absent.
        foreach (Core.Net.Client c in tmp_remove_map.Values)
        {
			//解决使用异步，可能访问已被关闭的 Socket句柄
            c_map.Remove(c.SocketID);
        }
        tmp_remove_map.Clear();
    }
}
