/*
 * Test support: SdkHost provides the GameObject the bridge runs its coroutines on, and a frame
 * pump. SdkServer listens on a free loopback port chosen by DeadUrl, logs each request under a
 * lock, and answers from Routes. Tests fill Routes before starting a call and read Requests once
 * RunUntil returns.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

// The host's part for the SDK tests: a MonoBehaviour that runs the SDK's coroutines, frames until
// a condition holds (10 s at most), and an HTTP server on 127.0.0.1.
public class SdkHost : MonoBehaviour
{
    public static SdkHost Create() => new GameObject("host").AddComponent<SdkHost>();

    /// <summary>
    /// Returns quietly on timeout; the caller's null checks then fail instead.
    /// </summary>
    public static void RunUntil(Func<bool> done)
    {
        var clock = Stopwatch.StartNew();
        while (!done() && clock.Elapsed.TotalSeconds < 10)
        {
            Engine.Frame(0.02f);
            // The short sleep leaves time for the server's thread between frames.
            Thread.Sleep(2);
        }
    }

    /// <summary>
    /// Port 0 lets the OS pick a free port, which is read and then released so SdkServer can bind
    /// it.
    /// </summary>
    public static string DeadUrl()
    {
        var l = new TcpListener(IPAddress.Loopback, 0);
        l.Start();
        int port = ((IPEndPoint)l.LocalEndpoint).Port;
        l.Stop();
        return "http://127.0.0.1:" + port;
    }
}

public class SdkServer : IDisposable
{
    private readonly HttpListener m_listener = new HttpListener();
    public readonly string Url = SdkHost.DeadUrl();
    // Path to status and body; other paths answer 404.
    public readonly Dictionary<string, (int, string)> Routes = new Dictionary<string, (int, string)>();
    // "METHOD path?query|Authorization|body" for each request.
    public readonly List<string> Requests = new List<string>();

    public SdkServer()
    {
        // HttpListener prefixes must end with a slash.
        m_listener.Prefixes.Add(Url + "/");
        m_listener.Start();
        Task.Run(Serve);
    }

    /// <summary>
    /// Serves one request at a time, reading the whole body before logging it.
    /// </summary>
    private async Task Serve()
    {
        while (m_listener.IsListening)
        {
            var c = await m_listener.GetContextAsync();
            string body = new StreamReader(c.Request.InputStream).ReadToEnd();
            // Serve appends on a pool thread while tests read, so Got takes the same lock.
            lock (Requests)
            {
                Requests.Add(c.Request.HttpMethod + " " + c.Request.Url.PathAndQuery + "|" + c.Request.Headers["Authorization"] + "|" + body);
            }
            // Matching on AbsolutePath ignores the query string, so "/user/get-user-info?..."
            // still hits its route.
            var (status, text) = Routes.TryGetValue(c.Request.Url.AbsolutePath, out var route) ? route : (404, "");
            c.Response.StatusCode = status;
            c.Response.OutputStream.Write(Encoding.UTF8.GetBytes(text));
            c.Response.Close();
        }
    }

    public bool Got(string start)
    {
        lock (Requests)
        {
            return Requests.Any(r => r.StartsWith(start));
        }
    }

    /// <summary>
    /// Closing the listener ends IsListening, so Serve's loop does not continue.
    /// </summary>
    public void Dispose() => m_listener.Close();
}
