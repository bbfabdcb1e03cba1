using System;
using UnityEngine;

namespace DALBELIO.Sdk.Unity.Domain
{
    /// <summary>
    /// The saved or bundled domain config, read from the same JSON keys as DomainListResult.
    /// </summary>
    [Serializable]
    public class DomainConfig
    {
        [SerializeField] private string[] configUrls;
        [SerializeField] private string[] loginUrls;
        [SerializeField] private string[] apiDomains;

        public string[] ConfigUrls => configUrls;
        public string[] LoginUrls => loginUrls;
        public string[] ApiDomains => apiDomains;
    }
}
