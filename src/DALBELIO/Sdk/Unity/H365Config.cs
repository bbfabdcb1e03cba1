/*
 * Keeps a merchant ID and a service ID fixed at construction and hands them back through two
 * getters; nothing outside the class can change them.
 */
namespace DALBELIO.Sdk.Unity
{
    public class H365Config
    {
        private string m_merchantId;
        private string m_serviceId;

        public H365Config(string merchantId, string serviceId)
        {
            m_merchantId = merchantId;
            m_serviceId = serviceId;
        }

        public string getMerchantId()
        {
            return m_merchantId;
        }

        public string getServiceId()
        {
            return m_serviceId;
        }
    }
}
