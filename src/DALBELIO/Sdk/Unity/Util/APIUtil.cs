/*
 * Sends HTTP requests to the portal and hands each answer back through a coroutine. Get and Post
 * only choose the method and body. Send builds the URL, header and content, starts SendAsync at
 * once and has WaitForAnswer poll the task each frame. Every outcome, a thrown exception included,
 * reaches the callback as a RawResponse.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using UnityEngine;

namespace DALBELIO.Sdk.Unity.Util
{
    /// <summary>
    /// HTTP calls to the portal. The request runs in the background and the callback runs from a
    /// coroutine on the given MonoBehaviour, on a later frame.
    /// </summary>
    public static class APIUtil
    {
        /// <summary>
        /// One client is shared by every call, so each request reuses its connections instead of
        /// opening its own.
        /// </summary>
        private static readonly HttpClient s_client = new HttpClient();

        public static void Get(string domain, string endpoint, Dictionary<string, string> queries, string authorization,
            Action<RawResponse> callback, MonoBehaviour monoBehaviour)
        {
            Send(HttpMethod.Get, domain, endpoint, queries, authorization, null, callback, monoBehaviour);
        }

        public static void Post(string domain, string endpoint, Dictionary<string, string> queries, string authorization,
            string jsonBody, Action<RawResponse> callback, MonoBehaviour monoBehaviour)
        {
            Send(HttpMethod.Post, domain, endpoint, queries, authorization, jsonBody, callback, monoBehaviour);
        }

        /// <summary>
        /// Escaped key=value pairs joined by "&".
        /// </summary>
        public static string GetQueryString(Dictionary<string, string> queries)
        {
            // A null value is sent as empty, giving "key="; escaping turns "a b" into "a%20b".
            return string.Join("&", queries.Select(q => Uri.EscapeDataString(q.Key) + "=" + Uri.EscapeDataString(q.Value ?? "")));
        }

        private static void Send(HttpMethod method, string domain, string endpoint, Dictionary<string, string> queries,
            string authorization, string jsonBody, Action<RawResponse> callback, MonoBehaviour monoBehaviour)
        {
            // Nothing joins domain and endpoint, so one of them must carry the slash. Null queries
            // add no "?", while an empty dictionary leaves a bare one.
            var request = new HttpRequestMessage(method, domain + endpoint + (queries == null ? "" : "?" + GetQueryString(queries)));
            if (!string.IsNullOrEmpty(authorization))
            {
                request.Headers.TryAddWithoutValidation("Authorization", authorization);
            }
            if (jsonBody != null)
            {
                request.Content = new StringContent(jsonBody, Encoding.UTF8, "application/json");
            }
            // If the MonoBehaviour's object is deactivated or destroyed before the answer arrives,
            // the coroutine stops and the callback never runs.
            monoBehaviour.StartCoroutine(WaitForAnswer(SendAsync(request), callback));
        }

        private static async Task<RawResponse> SendAsync(HttpRequestMessage request)
        {
            try
            {
                using (var response = await s_client.SendAsync(request))
                {
                    string data = await response.Content.ReadAsStringAsync();
                    var error = response.IsSuccessStatusCode ? null : new HttpRequestException(response.ReasonPhrase, null, response.StatusCode);
                    return new RawResponse((int)response.StatusCode, data, error);
                }
            }
            catch (Exception e)
            {
                return new RawResponse(0, "", e);
            }
        }

        private static IEnumerator WaitForAnswer(Task<RawResponse> answer, Action<RawResponse> callback)
        {
            // Waits at least one frame even if the task is already done, so the callback never
            // runs inside the Get or Post call.
            do
            {
                yield return null;
            }
            while (!answer.IsCompleted);
            callback(answer.Result);
        }
    }
}
