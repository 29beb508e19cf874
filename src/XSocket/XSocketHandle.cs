/*
 * Adapts the network layer's event and package callbacks to delegates supplied from outside.
 * ProcessEvent routes connect, close and error events to the matching Action with the client's
 * SocketID, and Process passes each package to the receive delegate. setSocketCallBack and
 * setSocketReceive must be called before events arrive, since the delegates are invoked without
 * null checks.
 */
using System;
using UnityEngine;
using XPackage;
using Core.Net;

namespace XSocket
{
    public class XSocketHandle : SampleHandler
    {
        /// <summary>
        /// 连接socket成功
        /// </summary>
        Action<int> onSuccess;

        /// <summary>
        /// socket被戳
        /// </summary>
        Action<int> onClose;

        /// <summary>
        /// 连接socket成失败
        /// </summary>
        Action<int> onError;

        /// <summary>
        /// 消息回调
        /// </summary>
        ReceiveCallbackDelegate onReceive;

        public XSocketHandle()
        {
            
        }


        public override bool ProcessEvent(Core.Net.Client c, Core.Net.Event.Type p,int error)
        {

            if (p == Core.Net.Event.Type.CONNECT)
            {
                onSuccess(c.SocketID);
            }
            else if (p == Core.Net.Event.Type.CLOSE)
            {
                onClose(c.SocketID);
            }
            else if(p == Core.Net.Event.Type.ERROR)
            {
                onError(c.SocketID);
            }
            else
            {
                XDebug.LogWarning("ProcessEvent() failed.. reason: unknown event type");
            }

            // Returns true for every event type, including unknown ones, which are only logged.
            return true;
        }

        public override void Process(Core.Net.Package p)
        {
            onReceive(p);
        }

        public void setSocketCallBack(Action<int> onSuccess, Action<int> onClose, Action<int> onError)
        {
            this.onSuccess = onSuccess;
            this.onClose = onClose;

            this.onError = onError;
        }

        public void setSocketReceive(ReceiveCallbackDelegate onReceive)
        {
            this.onReceive = onReceive;
        }
    }

}
