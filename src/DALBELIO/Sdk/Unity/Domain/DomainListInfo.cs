/*
 * Holds the three addresses one environment needs (login URL, API domain, web domain), plus the
 * plain fields that a domain-list response is read into: a code, a message, and arrays of config
 * URLs, API domains and login URLs.
 */
using System;
using UnityEngine;

namespace DALBELIO.Sdk.Unity.Domain
{
    public class Domain
    {
        public string loginUrl { get; private set; }
        public string apiDomain { get; private set; }
        public string domain { get; private set; }

        public Domain(
            string loginUrl = "",
            string apiDomain = "",
            string domain = ""
        )
        {
            this.loginUrl = loginUrl;
            this.apiDomain = apiDomain;
            this.domain = domain;
        }

        public void setLoginUrl(string loginUrl)
        {
            this.loginUrl = loginUrl;
        }

        public void setApiDomain(string apiDomain, string domain)
        {
            this.apiDomain = apiDomain;
            this.domain = domain;
        }

        /// <summary>
        /// Needs all three fields to be non-null and non-empty. The constructor defaults each one
        /// to "", so a Domain built with no arguments, or with only setLoginUrl applied, reports
        /// false.
        /// </summary>
        public bool isValid()
        {
            return !String.IsNullOrEmpty(loginUrl) && !String.IsNullOrEmpty(apiDomain) && !String.IsNullOrEmpty(domain);
        }
    }

    [Serializable]
    public class DomainListResult
    {
        public string[] configUrls;
        public string[] apiDomains;
        public string[] loginUrls;
    }

    [Serializable]
    public class DomainListInfo
    {
        public int code;
        public DomainListResult data;
        public string message;
    }
}
