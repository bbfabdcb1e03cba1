// Stand-in of the Unity engine's UnityWebRequest (UnityEngine.Networking): it holds what a request
// names; the portal SDK sends its requests with APIUtil.
using System;
using System.Collections.Generic;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        private readonly Dictionary<string, string> headers = new Dictionary<string, string>();

        public string url { get; set; }

        public static UnityWebRequest Get(string uri) => new UnityWebRequest { url = uri };

        public void SetRequestHeader(string name, string value) => headers[name] = value;

        public void Dispose() => headers.Clear();
    }
}
