using System;
using UnityEngine;

namespace DALBELIO.Sdk.Unity.Android
{
    public class AndroidDeepLinkCallback : AndroidJavaProxy
    {
        /// <summary>
        /// Native code calls onSuccess and onFailure, and both go to the same callback, if there is
        /// one. The caller cannot tell failure from success except by the string.
        /// </summary>
        private Action<string> m_callback;

        /// <summary>
        /// The interface name must match the Java DeepLinkCallback, or the proxy cannot be bound.
        /// </summary>
        public AndroidDeepLinkCallback(Action<string> callback) : base("games.dalbelio.sdk.DeepLinkCallback")
        {
            m_callback = callback;
        }

        public void onSuccess(string result)
        {
            HandleCallback(result);
        }

        public void onFailure(string message)
        {
            HandleCallback(message);
        }

        private void HandleCallback(string result)
        {
            this.m_callback?.Invoke(result);
        }
    }
}
