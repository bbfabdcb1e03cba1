namespace DALBELIO.Sdk.Unity
{
    /// <summary>
    /// The platform side of the portal SDK; MobileBridge is the Android one.
    /// </summary>
    public interface Bridge
    {
    }
}
