/*
 * Sends server requests in two phases: a POST returns a ticket id and a wait time, then tickets
 * are polled in batches until each result is ready. Login and Request post the payload with a
 * JServerRequest attached as custom data, and _JServerRequestCallback hands it to _ProccessTicket,
 * which queues it in m_WaitingToCheckTicket. FixedUpdate moves due tickets into m_CheckingRequest
 * and posts them to /check_response; m_CheckingRequest must be empty before another batch is sent.
 * _JServerCheckResponseCallback delivers finished results and retries the rest with doubling
 * waits.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using JHttpService = JCore.Net.HTTP;
using static JCore.Net.HTTP.JHttpService;
using JCore.MiniJSON;
using JCore;
namespace JClientV2
{
    class JServerConnectorV2 : JServerConnector
    {
        /// <summary>
        /// Lifecycle of one request: None until a ticket arrives, WaitingResponse while queued or
        /// being polled, Complete after RaiseResponse.
        /// </summary>
        enum RequestState
        {
            None,
            WaitingResponse,
            Complete
        }
        /// <summary>
        /// Per-request record carried through the HTTP service as custom data, then kept in the
        /// queue or the batch until its result is delivered.
        /// </summary>
        class JServerRequest
        {
            public JServerRequestTypeEnum RequestType;
            public Dictionary<string, string> Data;
            public Action<JServerRequestTypeEnum, int, string> Callback;
            public RequestState State;
            /// <summary>
            /// Ticket id returned by the first POST; it is the key matched against the "t" field of
            /// the poll reply.
            /// </summary>
            public string ResponeTicket;
            /// <summary>
            /// Wait before polling, taken from the "rt" field and doubled on each retry.
            /// </summary>
            public int RT;
            /// <summary>
            /// Moment the ticket becomes due, as JSystem.RealtimeSinceStartup plus RT.
            /// </summary>
            public long TimeToCheck;
            public int FailedTime;
            public string ResponseData;
            /// <summary>
            /// Stays 408 unless a response is raised; 408 is also the code raised when retries run
            /// out.
            /// </summary>
            public int ResponseCode = 408;
            public JServerRequest(JServerRequestTypeEnum type, Dictionary<string, string> data, Action<JServerRequestTypeEnum, int, string> callback)
            {
                RequestType = type;
                Data = data;
                Callback = callback;
                State = RequestState.None;
                ResponeTicket = string.Empty;
                FailedTime = 0;
            }        
            public void RaiseResponse(int responeCode, string data)
            {
                ResponseCode = responeCode;
                ResponseData = data;
                State = RequestState.Complete;
                if (Callback != null)
                {
                    Callback(RequestType, ResponseCode, ResponseData);
                }
            }
            public void IncFailedTime()
            {
                ++FailedTime;
            }
            /// <summary>
            /// Allows a retry while FailedTime is at most 3. Because CheckRetry increments first, a
            /// ticket is re-polled three times and the fourth failure ends it.
            /// </summary>
            public bool CanRetry()
            {
                return FailedTime <= 3;
            }
            /// <summary>
            /// Doubles the wait and recomputes the due time from now: with rt 2, the waits after
            /// successive failures are 4, 8 and 16, while an rt of 0 stays 0. The caller must
            /// enqueue the request again.
            /// </summary>
            public void Retry()
            {
                RT *= 2;
                TimeToCheck = JSystem.RealtimeSinceStartup() + RT;
                State = RequestState.WaitingResponse;
            }
            
        }
        /// <summary>
        /// Tickets of the batch being polled; while non-empty, a /check_response call is in flight
        /// and no new batch is sent.
        /// </summary>
        List<JServerRequest> m_CheckingRequest = new List<JServerRequest>();
        /// <summary>
        /// Tickets waiting for their due time, in arrival order; new tickets and retries both go to
        /// the back.
        /// </summary>
        Queue<JServerRequest> m_WaitingToCheckTicket = new Queue<JServerRequest>();
        /// <summary>
        /// Reused buffer for the comma-joined ticket list.
        /// </summary>
        System.Text.StringBuilder m_TmpBuffer = new System.Text.StringBuilder();
        public JServerConnectorV2()
        {
        }

        public override void FixedUpdate()
        {
            if (m_WaitingToCheckTicket.Count <= 0)
                return;

             _ProcessQueue();
        }
        void _ProcessQueue()
        {     
            // Only one poll batch at a time; the poll callback clears the batch list, which
            // reopens this path.
            if (m_CheckingRequest.Count > 0)
                return;
            
            m_TmpBuffer.Length = 0;
            long CurrentTime = JCore.JSystem.RealtimeSinceStartup();
            // Scans from the head only, so an entry that is not yet due stops the scan and due
            // entries behind it wait too.
            while (m_WaitingToCheckTicket.Count > 0)
            {       
                JServerRequest Request = m_WaitingToCheckTicket.Peek();
                // Strictly earlier than now, so an entry due exactly now waits for a later step.
                if (Request.TimeToCheck < CurrentTime)
                {
                    m_TmpBuffer.Append(Request.ResponeTicket);
                    m_TmpBuffer.Append(",");
                    m_CheckingRequest.Add(Request);
                    m_WaitingToCheckTicket.Dequeue();
                }
                else
                {
                    break;
                }
            }

            if (m_TmpBuffer.Length > 0)
            {
                JLog.Log(JLog.DebugChannel, "[JServerConnector] _ProcessQueue - " + m_TmpBuffer.ToString());
                // Drops the trailing separator: tickets a and b build "a,b," and are sent as
                // "a,b".
                if (m_TmpBuffer[m_TmpBuffer.Length - 1] == ',')
                {
                    m_TmpBuffer.Remove(m_TmpBuffer.Length - 1 ,1);
                }
                _GetResponse(m_TmpBuffer.ToString());
            }
        }

        /// <summary>
        /// Polls every ticket of the batch in one POST under the "ids" key; the reply arrives at
        /// _JServerCheckResponseCallback.
        /// </summary>
        void _GetResponse(string str)
        {
            string RequestPath = _GetRequestPath("/check_response");
            Dictionary<string, string> Payload = new Dictionary<string, string>();
            Payload["ids"] = str;
            HTTPRequestData httpreq = new HTTPRequestData(RequestPath, HTTPRequestMethod.POST, Payload, _JServerCheckResponseCallback);
            JHttpService.JHttpService.GetInstance().AddRequest(httpreq);
        }

        /// <summary>
        /// Handles the first-phase reply. A non-200 code goes to the caller at once with empty
        /// data, and a JSON object lacking "id" or "rt" is reported as 500. Otherwise the request
        /// gets its ticket and due time and joins the waiting queue.
        /// </summary>
        void _ProccessTicket(JServerRequest req, int responeCode ,string data)
        {
            if (responeCode != 200)
            {
                //Callback with error
                req.RaiseResponse(responeCode, string.Empty);
                return;
            }
            Dictionary<string, object> json = Json.Deserialize(data) as Dictionary<string, object>; 
            if (json != null)
            {
                if (!json.ContainsKey("id") || !json.ContainsKey("rt"))
                {
                    req.ResponseCode = 500;
                    req.ResponseData = string.Empty;
                    req.RaiseResponse(500, string.Empty);
                    return;
                }
                req.ResponeTicket = json["id"].ToString();
                int responeTime = 0;
                // An unparsable rt leaves 0, so the ticket becomes due as soon as time advances.
                int.TryParse(json["rt"].ToString(), out responeTime);
                req.RT = responeTime;
                req.TimeToCheck = JCore.JSystem.RealtimeSinceStartup() + responeTime;
                req.State = RequestState.WaitingResponse;
                m_WaitingToCheckTicket.Enqueue(req);
            }            
        }
        /// <summary>
        /// Called by the HTTP service for Login and Request posts; the JServerRequest comes back as
        /// the custom data.
        /// </summary>
        void _JServerRequestCallback(int responeCode, string data, object customData)
        {
            JServerRequest req = customData as JServerRequest;
            if (req != null)
            {
                _ProccessTicket(req, responeCode, data);
            }
        }

        /// <summary>
        /// Handles a poll reply. A failed call, or a body that is not a JSON array, sends every
        /// batch member through CheckRetry. Otherwise each element must be an object with "r"
        /// (result data), "s" (status) and "t" (ticket), and a malformed element clears the batch
        /// and throws. Status 200 delivers the result; any other status retries that ticket.
        /// </summary>
        void _JServerCheckResponseCallback(int responeCode, string data, object customData)
        {
            JLog.Log(JLog.DebugChannel, "[JServerConnector] Res " + data);
            if (responeCode != 200)
            {
                CheckResponseCallbackFailed();
                // Clearing after the retries have requeued the members lets _ProcessQueue send the
                // next batch.
                m_CheckingRequest.Clear();
                return;
            }
            
            List<object> json = Json.Deserialize(data) as List<object>; 
            if (json == null)
            {
                CheckResponseCallbackFailed();
                m_CheckingRequest.Clear();
                return;
            }
            if (json != null)
            {
                for (int i = 0; i < json.Count; ++i)
                {
                    Dictionary<string, object> res = json[i] as Dictionary<string, object>;
                    if (res == null)
                    {
                        m_CheckingRequest.Clear();
                        throw new System.Exception("[JServerConnector] _JServerCheckResponseCallback Wrong Format " + data);
                    }

                    if (!res.ContainsKey("r") || !res.ContainsKey("s") || !res.ContainsKey("t"))
                    {
                        m_CheckingRequest.Clear();
                        throw new System.Exception("[JServerConnector] _JServerCheckResponseCallback Wrong Format " + data);
                    }
                    int state = int.Parse(res["s"].ToString());
                    string r = res["r"].ToString();
                    string ticketID = res["t"].ToString();
                    JServerRequest request = GetCheckingRequestByTicket(ticketID);
                    if (request != null)
                    {
                        if (state == 200)
                        {
                            // Runs before the caller's callback, so an authenticate callback
                            // already sees the new token and connector state.
                            _GatherResult(state, r, request);
                            request.RaiseResponse(state, r);
                        }
                        else
                        {
                            CheckRetry(request);
                        }

                    }
                    else
                    {
                        JLog.Log(JLog.DebugChannel, "[JServerConnector] CheckResponseCallback Could Not Find Ticket " + ticketID);
                    }
                }
                // Ends the batch so _ProcessQueue can send the next one.
                m_CheckingRequest.Clear();
            }            
        }
        /// <summary>
        /// For authenticate and autologin, an Error of 0 stores resp.Data as AccessToken, commits
        /// the credential remembered by Login and sets Connected; any other Error sets
        /// Disconnected. A 408 while Connected raises m_DisconnectCount, and once the count has
        /// reached MaxContinuousRequestFailed the next such 408 clears the token, logs out and
        /// disconnects. Other codes reset the count.
        /// </summary>
        void _GatherResult(int responeCode, string data, JServerRequest request)
        {
            if (request.RequestType == JServerRequestTypeEnum.JServiceAuthenticate
                || request.RequestType == JServerRequestTypeEnum.JServiceAutologin)
            {
                JResponse resp = JResponse.Parse(data);
                if (resp.Error == 0)
                {
                    AccessToken = resp.Data.ToString();
                    UserCredentialType = m_lastCredentialType;
                    UserCredential = m_lastCredential;
                    m_lastCredential = string.Empty;
                    m_lastCredentialType = SNSType.Anonymous;
                    JLog.Log(JLog.DebugChannel, "[JServerConnector] AccessToken received");
                    _SetState(JServerConnectorState.Connected);
                }
                else
                {
                    _SetState(JServerConnectorState.Disconnected);
                }
            }

            if (responeCode == 408 && m_CurrentState == JServerConnectorState.Connected && m_DisconnectCount >= MaxContinuousRequestFailed)
            {
                AccessToken = string.Empty;
                Logout();
                _SetState(JServerConnectorState.Disconnected);

            }
            else if (responeCode == 408 && m_CurrentState == JServerConnectorState.Connected)
            {
                m_DisconnectCount++;
                
            }
            else
            {
                m_DisconnectCount = 0;
            }            
        }
        /// <summary>
        /// Puts every batch member through CheckRetry after a failed poll; the caller clears the
        /// list afterwards.
        /// </summary>
        void CheckResponseCallbackFailed()
        {
            for (int i = 0; i < m_CheckingRequest.Count; ++i)
            {
                CheckRetry(m_CheckingRequest[i]);
            }
        }

        /// <summary>
        /// Linear search by ticket id; returns null for a ticket outside the current batch, which
        /// the caller only logs.
        /// </summary>
        JServerRequest GetCheckingRequestByTicket(string ticketID)
        {
            for (int i = 0; i < m_CheckingRequest.Count; ++i)
            {
                if (m_CheckingRequest[i].ResponeTicket == ticketID)
                {
                    return m_CheckingRequest[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Counts the failure, then either requeues with a doubled wait or gives up and reports 408
        /// with empty data.
        /// </summary>
        void CheckRetry(JServerRequest req)
        {            
            req.IncFailedTime();
            if (req.CanRetry())
            {
                req.Retry();
                m_WaitingToCheckTicket.Enqueue(req);
            }
            else
            {
                req.RaiseResponse(408, string.Empty);
            }
        }

        /// <summary>
        /// Starts authentication from Initialled or Disconnected only; false means nothing was
        /// sent. The credential is remembered here and committed by _GatherResult when the token
        /// arrives.
        /// </summary>
        public override bool Login(SNSType snsType, string username, string pass, string gameName, string cp, string os, Action<JServerRequestTypeEnum, int, string> Callback)
        {
            if (m_CurrentState != JServerConnectorState.Initialled
                && m_CurrentState != JServerConnectorState.Disconnected)
            {
                return false;
            }
            Dictionary<string, string> Payload = new Dictionary<string, string>();
            Payload["service"] = "jauth";
            Payload["method"] = "login";

            Payload["method"] = "login";
            Payload["type"] = _GetCredentialType(snsType);
            Payload["userName"] = username;
            Payload["pass"] = pass;
            Payload["gameName"] = gameName;

            string RequestPath = _GetRequestPath(JServerRequestTypeEnum.JServiceAuthenticate);
            HTTPRequestData httpreq = new HTTPRequestData(RequestPath, HTTPRequestMethod.POST, Payload, _JServerRequestCallback);
            httpreq.CustomData = new JServerRequest(JServerRequestTypeEnum.JServiceAuthenticate, Payload, Callback);
            JHttpService.JHttpService.GetInstance().AddRequest(httpreq);
            m_lastCredential = _BuildCredentialString(snsType, username);
            m_lastCredentialType = snsType;
            return true;
        }

        /// <summary>
        /// Requires Connected. It writes the access token into the payload under "token", so a
        /// dictionary passed in is modified, and a null payload is replaced by one holding only the
        /// token.
        /// </summary>
        public override bool Request(JServerRequestTypeEnum requestType, Dictionary<string, string> payload, Action<JServerRequestTypeEnum, int, string> Callback)
        {
            if (m_CurrentState != JServerConnectorState.Connected)
            {
                return false;
            }
            if (payload == null)
            {
                payload = new Dictionary<string, string>();
            }
            payload["token"] = AccessToken;
            string RequestPath = _GetRequestPath(requestType);
            HTTPRequestData httpreq = new HTTPRequestData(RequestPath, HTTPRequestMethod.POST, payload, _JServerRequestCallback);
            httpreq.CustomData = new JServerRequest(requestType, payload, Callback);
            JHttpService.JHttpService.GetInstance().AddRequest(httpreq);
            return true;
        }

        /// <summary>
        /// Works like the typed overload, but posts to a named endpoint and reports results as
        /// JServiceCustomEndPoint.
        /// </summary>
        public override bool Request(string endPoint, Dictionary<string, string> payload, Action<JServerRequestTypeEnum, int, string> Callback)
        {
            if (m_CurrentState != JServerConnectorState.Connected)
            {
                return false;
            }
            if (payload == null)
            {
                payload = new Dictionary<string, string>();
            }
            payload["token"] = AccessToken;
            string RequestPath = _GetRequestPath(endPoint);
            HTTPRequestData httpreq = new HTTPRequestData(RequestPath, HTTPRequestMethod.POST, payload, _JServerRequestCallback);
            httpreq.CustomData = new JServerRequest(JServerRequestTypeEnum.JServiceCustomEndPoint, payload, Callback);
            JHttpService.JHttpService.GetInstance().AddRequest(httpreq);
            return true;
        }
    }
}
