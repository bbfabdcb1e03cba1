using System;

namespace DALBELIO.Sdk.Unity.Payment
{
    /// <summary>
    /// What one payment is for.
    /// </summary>
    [Serializable]
    public class PaymentData
    {
        public string itemId;
        public string itemName;
        public double price;
        public string currency;
        public int quantity;
    }
}
