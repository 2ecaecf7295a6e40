/*
 * Runs a small HTTP service for replay match checks over a ring of three ticket slots. A
 * GameCheck_Request call reserves the next slot, answers with a ticket number and starts
 * downloading the replay from the given URL; DownloadComplete then stores the downloaded text in
 * that slot. CheckingComplete records pass or fail results strictly in ticket order. A
 * GameCheck_Remind call hands a finished result back once and then frees its slot for reuse. Every
 * reply is plain text: a numeric response code followed by a dot, with the ticket number after the
 * dot when one is issued.
 */
using System;
using UnityEngine;
using System.Text;
using MOBA;
using System.Net;
using System.IO;
using JClientV2;
using JNetworkLayer;
using JCore;
using JCore.Net.HTTP;

class CMatchChecking : JSimpleHTTPServer
{
    /// <summary>
    /// Number of ticket slots; while all three are held, a new request gets Request_ServerBusy.
    /// </summary>
    private const int REQUEST_LIMIT = 3;

    /// <summary>
    /// Replay text per ticket: null means the slot is free, and an empty string means it is
    /// reserved while the download runs.
    /// </summary>
    private string[] mReplays;
    private EGameCheckResponse[] mResults;
    /// <summary>
    /// Last issued ticket, while mCompleteIndex is the last ticket given a result. Both start at
    /// -1, so the first ticket is 0.
    /// </summary>
    private int mCurrentIndex;
    private int mCompleteIndex;
    /// <summary>
    /// Tracks whether the checker is idle; download completion and checking completion update it.
    /// </summary>
    private bool mIsFree;

    public CMatchChecking(int port) : base(port)
    {
        mReplays = new string[REQUEST_LIMIT];
        mResults = new EGameCheckResponse[REQUEST_LIMIT];
        mCurrentIndex = -1;
        mCompleteIndex = -1;
        mIsFree = true;
    }

    public override void Process(System.Net.HttpListenerContext context)
    {
        HttpListenerRequest request = context.Request;

        if (request.HttpMethod != "GET")
        {
            Response(context.Response, (int)EGameCheckResponse.Request_InvalidRequestMethod + ".");
            return;
        }

        // these rules are cases sensitive
        string Method = request.Url.Segments[1].Substring(0, request.Url.Segments[1].Length - 1);
        // The method name is the first path segment minus its trailing slash, so the URL needs
        // that slash, as in /GameCheck_Request/?ReplayFile=... Without it, the last letter is cut
        // off and the default branch replies with an invalid URL code.
        switch (Method)
        {
            #region GameCheck_Request
            case "GameCheck_Request":
                {
                    if (request.QueryString.Keys.Count != 1)
                    {
                        Response(context.Response, (int)EGameCheckResponse.Request_InvalidQueryStringCount + ".");
                        return;
                    }
                    string typeKey = request.QueryString.Keys[0];
                    if (!typeKey.Equals("ReplayFile"))
                    {
                        Response(context.Response, (int)EGameCheckResponse.Request_InvalidParameterType + ".");
                        return;
                    }

                    // Example: once tickets 0, 1 and 2 are issued and none has been reminded, the
                    // next slot is 0 again and still non-null, so the request is refused.
                    int nextIndex = (mCurrentIndex + 1) % REQUEST_LIMIT;
                    if (mReplays[nextIndex] != null)
                    {
                        Response(context.Response, (int)EGameCheckResponse.Request_ServerBusy + ".");
                        return;
                    }

                    mCurrentIndex = nextIndex;
                    // The empty string reserves the slot before the download finishes, so the next
                    // request sees it as taken.
                    mReplays[mCurrentIndex] = string.Empty;
                    mResults[mCurrentIndex] = EGameCheckResponse.ResultsNotYetComputed;
                    Debug.Log("TicketNumber=" + mCurrentIndex);
                    Response(context.Response, ((int)EGameCheckResponse.Request_Corret_TicketNumber) + "." + mCurrentIndex);

                    JHttpService.HTTPRequestData httpRequest = new JHttpService.HTTPRequestData(request.QueryString[typeKey], JHttpService.HTTPRequestMethod.GET, DownloadComplete);
                    // The ticket travels with the download so that DownloadComplete knows which
                    // slot to fill.
                    httpRequest.CustomData = mCurrentIndex;

                    JHttpService.GetInstance().AddRequest(httpRequest);

                    if (OnHttpRequest != null)
                        OnHttpRequest(request.QueryString);
                } 
                break;
            #endregion

            #region GameCheck_Remind
            case "GameCheck_Remind":
                {
                    if (request.QueryString.Keys.Count != 1)
                    {
                        Response(context.Response, (int)EGameCheckResponse.Request_InvalidQueryStringCount + ".");
                        return;
                    }
                    string key = request.QueryString.Keys[0];
                    if (!key.Equals("Ticket"))
                    {
                        Response(context.Response, (int)EGameCheckResponse.Request_InvalidParameterType + ".");
                        return;
                    }
                    int tick;
                    if (!int.TryParse(request.QueryString[key], out tick))
                    {
                        Response(context.Response, (int)EGameCheckResponse.Request_InvalidParameterValue + ".");
                        return;
                    }

                    // A ticket whose result was already handed back is treated as unknown.
                    if (tick < 0 || tick >= REQUEST_LIMIT || mResults[tick] == EGameCheckResponse.ResultResponded)
                    {
                        Response(context.Response, (int)EGameCheckResponse.Request_UnknownKeyValue + ".");
                        return;
                    }
                    else
                    {
                        if (mResults[tick] == EGameCheckResponse.ResultsNotYetComputed)
                        {
                            Response(context.Response, (int)EGameCheckResponse.Remind_NoResult + ".");
                        }
                        else
                        {
                            Debug.Log(mResults[tick] + " (ticket=" + tick + ")");
                            Response(context.Response, (int)mResults[tick] + ".");
                            // The result is returned only once, and clearing the replay frees the
                            // slot for a later request.
                            mResults[tick] = EGameCheckResponse.ResultResponded;
                            mReplays[tick] = null;
                        }
                    }
                }
                break;
            #endregion

            default:  // URL invalid
                Response(context.Response, (int)EGameCheckResponse.Request_InvalidRequestURL + ".");
                break;
        }
    }

    void Response(HttpListenerResponse response, string message)
    {
        // The body is UTF-8 with an explicit length, and closing the output stream completes the
        // reply.
        byte[] buffer = Encoding.UTF8.GetBytes(message);
        response.ContentLength64 = buffer.Length;

        Stream stream = response.OutputStream;
        stream.Write(buffer, 0, buffer.Length);
        stream.Close();
    }

    void DownloadComplete(int status, string res, object data)
    {
        Debug.Log("___DownloadComplete (ticket = " + data + ")");
        int tick = (int)data;
        if (tick < 0 || tick >= REQUEST_LIMIT)
            return;

        // Overwrites the empty reservation with the downloaded text.
        mReplays[tick] = res;

        if (mIsFree)
        {
            Debug.Log("___DownloadComplete (check immediately)");
            mIsFree = false;
        }
    }

    void CheckingComplete(bool isCorrect)
    {
        Debug.Log("_____CheckingComplete (ticket = " + (mCompleteIndex + 1) % REQUEST_LIMIT + ")");

        // Results are assigned in ticket order: only the slot after mCompleteIndex can take a
        // result, and only while it is still waiting. Starting from -1, the first completion fills
        // ticket 0; in any other case the call is ignored.
        int nextIndex = (mCompleteIndex + 1) % REQUEST_LIMIT;
        if (mResults[nextIndex] == EGameCheckResponse.ResultsNotYetComputed)
        {            
            mCompleteIndex = nextIndex;
            mResults[mCompleteIndex] = isCorrect ? EGameCheckResponse.NormalPass : EGameCheckResponse.FailToMatch;
        }
        else
        {
            return;
        }

        nextIndex = (mCompleteIndex + 1) % REQUEST_LIMIT;
        // A non-null next slot, whether reserved or downloaded, means more work is waiting, so the
        // checker stays busy; otherwise it becomes free.
        if (mReplays[nextIndex] != null)
        {
            Debug.Log("_____CheckingComplete (check ticket = " + nextIndex + ")");
            mIsFree = false;
        }
        else
        {
            Debug.Log("_____CheckingComplete (can't check ticket = " + nextIndex + " because Results=" + mResults[nextIndex]);
            mIsFree = true;
        }
    }
}
