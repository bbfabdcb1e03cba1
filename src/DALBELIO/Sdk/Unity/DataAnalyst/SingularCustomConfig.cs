using System;
using UnityEngine;

namespace DALBELIO.Sdk.Unity.DataAnalyst
{
    /// <summary>
    /// The device identifiers Singular attributes by, sent as JSON with a payment.
    /// </summary>
    [Serializable]
    public class SingularCustomConfig
    {
        [SerializeField] private string os;
        [SerializeField] private string ssaid;
        [SerializeField] private string gaid;
        [SerializeField] private string appSetId;

        public SingularCustomConfig(string os, string ssaid, string gaid, string appSetId)
        {
            this.os = os;
            this.ssaid = ssaid;
            this.gaid = gaid;
            this.appSetId = appSetId;
        }
    }
}
