using System;
using System.Collections.Generic;

namespace DALBELIO.Sdk.Unity.Util
{
    public static class URLUtility
    {
        private const string TOKEN_KEY = "token";

        /// <summary>
        /// The game's own deep link, "<identifier>://", with the queries after "?" when there are any.
        /// </summary>
        public static string GetDeepLinkURL(string identifier, Dictionary<string, string> queries)
        {
            string deepLink = identifier + "://";
            return queries == null ? deepLink : deepLink + "?" + APIUtil.GetQueryString(queries);
        }

        /// <summary>
        /// The token query of a deep link, unescaped; "" when it carries none.
        /// </summary>
        public static string GetAuthorizationToken(string deepLink)
        {
            foreach (string pair in deepLink.Substring(deepLink.IndexOf('?') + 1).Split('&'))
            {
                if (pair.StartsWith(TOKEN_KEY + "="))
                {
                    return Uri.UnescapeDataString(pair.Substring(TOKEN_KEY.Length + 1));
                }
            }
            return "";
        }
    }
}
