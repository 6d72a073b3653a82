/*
 * Sends one HTTP request through BestHTTP as soon as it is constructed, then routes the reply. A
 * reply is logged and sorted into success (below 400), client error or server error, with toasts,
 * analytics and popups for errors, then passed to the stored Callback along with the caller's
 * ApiConnection.Callback. A request with no response is sent again until requestCount reaches
 * requestCountMax. While retrying, the instance sits in the static awaitingInstances list that
 * drives the save-in-progress feedback.
 */
using BestHTTP;
using I2.Loc;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

namespace Renvevo.Api.Utilities
{
    public class HTTPRequestInstance
    {
        private Uri uri;
        /// <summary>
        /// Form fields for the request; a null value means no fields are added.
        /// </summary>
        private readonly Dictionary<string, string> data;
        private readonly Callback callback;
        private readonly ApiConnection.Callback callbackObject;
        private readonly HTTPMethods method;

        private int requestCount;
        /// <summary>
        /// requestCount starts at 1, so a request with no response is sent at most twice: the first
        /// failure resends (count 2), and the second gives up.
        /// </summary>
        private static int requestCountMax = 2;
        private static TimeSpan requestTimeout = new TimeSpan(0, 0, 30);
        /// <summary>
        /// Instances resent after getting no response that have not yet finished; shared by all
        /// instances, so an empty list means none are retrying.
        /// </summary>
        private static List<HTTPRequestInstance> awaitingInstances = new List<HTTPRequestInstance>();

        /// <summary>
        /// Sends at once. Note the parameter order here is data before uri, while the GET overload
        /// below takes uri first.
        /// </summary>
        public HTTPRequestInstance(Dictionary<string, string> data, Uri uri, HTTPMethods method, Callback callback, ApiConnection.Callback callbackObject)
        {
            requestCount = 1;
            this.uri = uri;
            this.data = data;
            // Unlike callbackObject, callback is not replaced when null, and RequestCallback calls
            // it on every outcome, so a callback must be passed.
            this.callback = callback;
            // A caller without a callback still has its reply parsed.
            this.callbackObject = callbackObject ?? delegate { };
            this.method = method;

            HTTPManager.Setup();
            RequestSend(RequestCallback);
        }

        /// <summary>
        /// GET overload with no callbackObject: the reply is parsed, with no caller to tell.
        /// </summary>
        public HTTPRequestInstance(Uri uri, Dictionary<string, string> data, Callback callback)
        {
            requestCount = 1;
            this.uri = uri;
            this.data = data;
            this.callback = callback;
            this.callbackObject = delegate { };
            this.method = HTTPMethods.Get;

            HTTPManager.Setup();
            RequestSend(RequestCallback);
        }

        /// <summary>
        /// Raises the count before sending, so the limit check in RequestCallback sees the new
        /// attempt.
        /// </summary>
        private void RequestRefresh()
        {
            if(Debug.isDebugBuild)
                ServerDebug.Instance.Print("refreshConnection", ServerDebug.LogType.LOG);

            requestCount++;
            RequestSend(RequestCallback);
        }

        private void RequestFill(HTTPRequest request)
        {
            foreach (KeyValuePair<string, string> kvp in data)
            {
                request.AddField(kvp.Key, kvp.Value);
            }
        }

        /// <summary>
        /// Shared across all instances. While it is true, no second unreachable-server popup opens.
        /// </summary>
        public static bool unreachableServerPopupIsShown = false;

        /// <summary>
        /// A new HTTPRequest is built for each attempt, so a retry resends the same uri, method and
        /// data.
        /// </summary>
        private void RequestSend(OnRequestFinishedDelegate callback)
        {
            bool handlePoco = false;

            HTTPRequest request = new HTTPRequest(this.uri, this.method, callback);
            ServerDebug.Instance.Print("URI : " + this.uri.GetLeftPart(UriPartial.Path) + "/ HTTP METHOD : " + this.method, ServerDebug.LogType.LOG);

            ////DEBUG
            if (handlePoco == false)
            {
                if (data != null)
                {
                    RequestFill(request);
                }
                ServerDebug.Instance.Print("HEADER = " + request.DumpHeaders(), ServerDebug.LogType.LOG);
                if (request.GetEntityBody() != null)
                    ServerDebug.Instance.Print("BODY = " + Encoding.UTF8.GetString(request.GetEntityBody()), ServerDebug.LogType.LOG);
                else
                    ServerDebug.Instance.Print("BODY = NULL", ServerDebug.LogType.LOG);
            }

            // Both the overall timeout and the connect timeout use the shared 30-second value.
            request.Timeout = requestTimeout;
            request.ConnectTimeout = requestTimeout;
            request.Send();
        }

        /// <summary>
        /// A null response is taken as a connection failure and leads to a retry or an abort; any
        /// response with a status is forwarded.
        /// </summary>
        private void RequestCallback(HTTPRequest request, HTTPResponse response)
        {
            if (response != null)
            {
                ServerDebug.Instance.Print("URI : " + request.Uri.GetLeftPart(UriPartial.Path) + "/ Message : " + response.Message, ServerDebug.LogType.LOG);
                ServerDebug.Instance.Print("[" + response.StatusCode + "]Response = " + response.DataAsText, ServerDebug.LogType.LOG);

                HTTPResponse responcePoco = null;
                // Status codes below 400 are handed on as success, 4xx are refused requests and
                // the rest server errors.
                if (response.StatusCode < 400)
                {
                    responcePoco = response;
                }
                else if(response.StatusCode >= 400 && response.StatusCode < 500)
                {
                    responcePoco = null;
                    ToastManager.Instance.ShowToast(LocalizationManager.GetTermTranslation("ServerError"));
                    sendErrorAnalytics(request, response);
                    switch (response.StatusCode)
                    {
                        // The popup opens only if a stored token was actually removed; a 401 with
                        // no saved token only logs.
                        case 401: //unauthorized error
                            
                            if (InvalidateToken())
                            {
                                ShowUnreachableServerPopup(response.StatusCode);
                            }
                            ServerDebug.Instance.Print("Unauthorized error", ServerDebug.LogType.LOG);
                            break;
                        case 404: //authorization error
                            ServerDebug.Instance.Print("Authorization error", ServerDebug.LogType.LOG);
                            break;
                        case 422:
                            ServerDebug.Instance.Print("Validation error", ServerDebug.LogType.LOG);
                            break;
                        default:
                            ServerDebug.Instance.Print("Unknown error", ServerDebug.LogType.LOG);
                            break;
                    }
                }
                else
                {
                    ToastManager.Instance.ShowToast(LocalizationManager.GetTermTranslation("ServerError"));
                    sendErrorAnalytics(request, response);
                    // Only 500 and 502 open the unreachable-server popup; other codes, such as
                    // 503, only toast, log and send analytics.
                    switch (response.StatusCode)
                    {
                        case 500: //constraint error
                            ShowUnreachableServerPopup(response.StatusCode);
                            ServerDebug.Instance.Print("Constraint error", ServerDebug.LogType.LOG);
                            break;
                        case 502: //Server down or not reacheable
                            ShowUnreachableServerPopup(response.StatusCode);
                            ServerDebug.Instance.Print("Server down error", ServerDebug.LogType.LOG);
                            break;
                        default:
                            ServerDebug.Instance.Print("Unknown error", ServerDebug.LogType.LOG);
                            break;
                    }
                }

                // Runs for every status, so the callback gets null with the code on errors, such
                // as null and 404.
                callback(responcePoco, callbackObject, response.StatusCode);

                // An instance that succeeded after a retry leaves the pending list; if it was the
                // last one, the in-progress feedback stops and the save feedback is turned on with
                // 3f.
                if (awaitingInstances.Contains(this))
                {
                    awaitingInstances.Remove(this);

                    if (awaitingInstances.Count == 0)
                    {
                        SaveLoader.Instance.ToggleInProgressFeedback(false);
                        SaveLoader.Instance.ToggleSaveFeedback(true, 3f);
                    }
                }
                
            }
            else
            {
                // Example: requestCount 2 against requestCountMax 2 ends here, and the callback
                // gets null with -1.
                if (requestCount >= requestCountMax)
                {
                    if (Debug.isDebugBuild)
                        ServerDebug.Instance.Print("Abort Connection", ServerDebug.LogType.LOG);
                    ShowUnreachableServerPopup();
                    // Remove returns false when the instance was never added, such as while
                    // offline, and then the feedback is left as it is.
                    if (awaitingInstances.Remove(this) && awaitingInstances.Count == 0)
                        SaveLoader.Instance.ToggleInProgressFeedback(false);
                    callback(null, callbackObject, -1);
                }
                else
                {
                    if (Debug.isDebugBuild)
                        ServerDebug.Instance.Print("Re-sent to Api", ServerDebug.LogType.LOG);
                    // In the Offline state the request is still resent, but it is never
                    // registered, so no progress feedback appears.
                    RequestRefresh();
                    if (Settings.state != GameState.Offline)
                    {
                        if (!awaitingInstances.Contains(this))
                        {
                            awaitingInstances.Add(this);
                        }
                        SaveLoader.Instance.ToggleInProgressFeedback(true);
                    }
                }
            }
        }

        /// <summary>
        /// Returns true only when a token was stored and has now been deleted and saved; with no
        /// token it shows nothing and returns false.
        /// </summary>
        bool InvalidateToken()
        {
            if (!PlayerPrefs.HasKey("token"))
                return false;

            ToastManager.Instance.ShowToast(LocalizationManager.GetTermTranslation("Authorization error, you are disconnected"), 2);
            PlayerPrefs.DeleteKey("token");
            PlayerPrefs.Save();

            return true;
        }

        /// <summary>
        /// The path-only uri leaves out the query string, where UriFactory puts the access token.
        /// </summary>
        void sendErrorAnalytics(HTTPRequest request, HTTPResponse response)
        {
            Dictionary<string, object> param = new Dictionary<string, object>();
            param.Add("serverCode", response.StatusCode);
            param.Add("uri", request.Uri.GetLeftPart(UriPartial.Path));
            param.Add("Message", response.Message);
            AnalyticsCustom.sendEvent("Server", "ServerError", "", -1, param);
        }

        /// <summary>
        /// serverCode is not used; only tryReconnect reaches the popup. A popup already shown is not
        /// opened again.
        /// </summary>
        private void ShowUnreachableServerPopup(int serverCode = -1, bool tryReconnect = true)
        {
            if (!unreachableServerPopupIsShown)
                PopupManager.instance.OpenServerUnrechablePopup(tryReconnect);
        }

        /// <summary>
        /// Receives the forwarded response (null on error or abort), the caller's object callback,
        /// and the status code, or -1 when no reply came.
        /// </summary>
        public delegate void Callback(HTTPResponse response, ApiConnection.Callback callbackObject, int errorCode = -1);

        
    }
}
