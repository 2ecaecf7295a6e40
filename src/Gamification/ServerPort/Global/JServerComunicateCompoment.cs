/*
 * Ties a game server process to an external web service. ParseCommandline reads the room identity
 * and two URLs from the space-separated command line and builds the two POST request objects, so
 * it must run before a keep-alive or startup post is sent. Update fires a keep-alive post on a
 * repeating countdown and runs an idle countdown that sets NeedQuit when the server has had no
 * connections for long enough. Room info pairs are re-serialized to JSON only after SetRoomInfo
 * marks them changed, and the posted text carries that changed state as 1 or 0.
 */
using JClientV2;
using JCore;
using JCore.Net.HTTP;
using Lidgren.Network;
using System;
using System.Collections.Generic;

namespace JNetworkLayer
{
    public class JServerComunicateCompoment : BaseCompoment
    {
        public string GameName { get; private set; }
        public string RoomID { get; private set; }
        public string ExternalIP { get; private set; }
        public int LogLevel { get; private set; }

        public string StartupLink { get; set; }

        public string KeepAlliveLink { get; private set; }
        public int KeepAlliveInterval { get; private set; }

        public int MaximumIdleTime { get; private set; }

        public bool NeedQuit { get; private set; }

        private JHttpService.HTTPRequestData m_KeepAlliveRequest;
        private JHttpService.HTTPRequestData m_StartupRequest;

        private JTimer m_KeepAlliveTimer = new JTimer();

        private JTimer m_ExitTimer = new JTimer();

        public Dictionary<string, object> RoomInfo { get; private set; }

        private bool m_HasDataChanged;
        private string m_SerializeRoomInfo;

        private JBaseGameServer m_Server;

        /// <summary>
        /// The first keep-alive fires after a countdown of 1.0; later ones wait KeepAlliveInterval,
        /// which defaults to 10. The idle limit defaults to 60, in the same units as the dt passed
        /// to Update.
        /// </summary>
        public JServerComunicateCompoment(JBaseGameServer server, int keepAlliveInterval = 10, int maximumIdleTime = 60)
        {
            this.RoomInfo = new Dictionary<string, object>();
            this.KeepAlliveInterval = keepAlliveInterval;

            this.m_KeepAlliveTimer.SetCountDown(1.0f);
            this.m_Server = server;
            this.NeedQuit = false;
            this.MaximumIdleTime = maximumIdleTime;
            this.m_ExitTimer.SetCountDown(this.MaximumIdleTime);
        }

        /// <summary>
        /// Takes effect when the countdown next restarts, not on the one already running.
        /// </summary>
        public void SetKeepAlliveInterval(int secs)
        {
            KeepAlliveInterval = secs;
        }

        public override void Update(float dt)
        {
            this.m_KeepAlliveTimer.Update(dt);

            if (this.m_KeepAlliveTimer.IsJustDone())
            {
                this._SendKeepAllive();
                this.m_KeepAlliveTimer.SetCountDown(KeepAlliveInterval);
            }

            this._UpdateIdle(dt);
            base.Update(dt);
        }

        /// <summary>
        /// Any live connection restarts the idle countdown, so NeedQuit is set only after
        /// MaximumIdleTime of continuous emptiness.
        /// </summary>
        private void _UpdateIdle(float dt)
        {
            if (this.m_Server.GetConnectionCount() == 0)
            {
                this.m_ExitTimer.Update(dt);

                if (this.m_ExitTimer.IsJustDone())
                {
                    this._ExitServer();
                }
            }
            else
            {
                this.m_ExitTimer.SetCountDown(this.MaximumIdleTime);
            }
        }

        /// <summary>
        /// Only raises NeedQuit; whoever owns this component must check it and shut the process
        /// down.
        /// </summary>
        private void _ExitServer()
        {
            this.NeedQuit = true;

            JCore.JLog.Log(1, "[JServerComunicateCompoment] _ExitServer");
        }

        private void _SendKeepAllive()
        {
            if (this.RoomID == string.Empty)
            {
                return;
            }

            m_KeepAlliveRequest.Data["id"] = this.RoomID;

            string data = string.Empty;

            if (m_HasDataChanged)
            {
                data = string.Format("OK@@{0}@@{1}@@{2}", this.RoomID, 1, this.SerializeRoomInfo());
            }
            else
            {
                data = string.Format("OK@@{0}@@{1}@@{2}", this.RoomID, 0, this.m_SerializeRoomInfo);
            }

            m_KeepAlliveRequest.Data["data"] = data;
            m_HasDataChanged = false;
            JHttpService.GetInstance().AddRequest(this.m_KeepAlliveRequest);
        }

        public void SendStartupInfo()
        {
            if (this.RoomID == string.Empty)
            {
                return;
            }

            m_StartupRequest.Data["id"] = this.RoomID;

            string data = string.Empty;

            if (m_HasDataChanged)
            {
                data = string.Format("OK@@{0}@@{1}@@{2}", this.RoomID, 1, this.SerializeRoomInfo());
            }
            else
            {
                data = string.Format("OK@@{0}@@{1}@@{2}", this.RoomID, 0, this.m_SerializeRoomInfo);
            }

            m_StartupRequest.Data["data"] = data;
            m_HasDataChanged = false;
            JHttpService.GetInstance().AddRequest(this.m_StartupRequest);
        }

        public void SetRoomInfo(string key, object value)
        {
            RoomInfo[key] = value;
            m_HasDataChanged = true;
        }

        /// <summary>
        /// Re-serializes only when the data has changed. Calling this directly does not clear the
        /// flag; only the two send methods do.
        /// </summary>
        public string SerializeRoomInfo()
        {
            if (m_HasDataChanged)
            {
                m_SerializeRoomInfo = JCore.MiniJSON.Json.Serialize(RoomInfo);
            }

            return m_SerializeRoomInfo;
        }

        /// <summary>
        /// Each recognised flag takes the next token as its value. A flag in last position, or a
        /// loglevel that is not a number, throws, and the method then returns false. RoomID and
        /// GameName are reset on every call, while the other values keep what an earlier call set.
        /// </summary>
        public bool ParseCommandline(string commandline)
        {
            try
            {
                JCore.JLog.Log(2, "[JServerComunicateCompoment] Parse CommandLine Input {0}", commandline);
                string[] parts = commandline.Split(' ');
                this.RoomID = string.Empty;
                this.GameName = string.Empty;

                for (int i = 0; i < parts.Length; i++)
                {
                    if (parts[i] == "-gamename")
                    {
                        GameName = parts[i + 1];
                    }
                    else if (parts[i] == "-roomid")
                    {
                        RoomID = parts[i + 1];
                    }
                    else if (parts[i] == "-loglevel")
                    {
                        LogLevel= Int32.Parse(parts[i + 1]);
                    }
                    else if (parts[i] == "-keepallivelink")
                    {
                        KeepAlliveLink = parts[i + 1];
                    }
                    else if (parts[i] == "-startuplink")
                    {
                        StartupLink = parts[i + 1];
                    }
                    else if (parts[i] == "-externalip")
                    {
                        ExternalIP = parts[i + 1];
                    }
                }

                this.m_KeepAlliveRequest = new JHttpService.HTTPRequestData(KeepAlliveLink, JHttpService.HTTPRequestMethod.POST
                    , this._KeepAlliveCallback);
                this.m_StartupRequest = new JHttpService.HTTPRequestData(StartupLink, JHttpService.HTTPRequestMethod.POST
                    , this._StartupCallback);

                JCore.JLog.Log(2, "[JServerComunicateCompoment] Parse CommandLine Output {0} - {1} - {2} - {3} - {4} - {5}"
                    , this.GameName, this.RoomID, this.LogLevel, this.KeepAlliveLink, this.StartupLink, this.ExternalIP);

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private void _StartupCallback(int arg1, string arg2, object arg3)
        {
            JCore.JLog.Log(1, "[JServerComunicateCompoment] _StartupCallback Result " + arg2);
        }

        /// <summary>
        /// Ignores the keep-alive response.
        /// </summary>
        private void _KeepAlliveCallback(int arg1, string arg2, object arg3)
        {
            
        }
    }
}
