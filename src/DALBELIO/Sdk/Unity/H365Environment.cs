using System;
using UnityEngine;

namespace DALBELIO.Sdk.Unity
{
    /// <summary>
    /// The portal's domains for one environment, read from the dalbelio_environment resource. The
    /// API domain is the full API base; the login domain is the full login page.
    /// </summary>
    public class H365Environment
    {
        [Serializable]
        private class Domains
        {
            public string name;
            public string domain;
            public string apiDomain;
            public string loginDomain;
        }

        [Serializable]
        private class Settings
        {
            public Domains[] environments;
            public Domains global;
        }

        private string m_domain;
        private string m_apiDomain;
        private string m_loginDomain;

        public H365Environment(string environment)
        {
            Use(Array.Find(ReadSettings().environments, e => e.name == environment));
        }

        public string getF2EDomain()
        {
            return m_domain;
        }

        public string getApiDomain()
        {
            return m_apiDomain;
        }

        public string getLoginDomain()
        {
            return m_loginDomain;
        }

        public void UpdateDomain(string loginDomain, string apiDomain, string domain)
        {
            m_loginDomain = loginDomain;
            m_apiDomain = apiDomain;
            m_domain = domain;
        }

        /// <summary>
        /// Switches to the global version's domains.
        /// </summary>
        public void SetGlobalDomain()
        {
            Use(ReadSettings().global);
        }

        private void Use(Domains domains)
        {
            UpdateDomain(domains.loginDomain, domains.apiDomain, domains.domain);
        }

        private static Settings ReadSettings()
        {
            return JsonUtility.FromJson<Settings>((Resources.Load("dalbelio_environment") as TextAsset).text);
        }
    }
}
