namespace DALBELIO.Sdk.Unity.Auth
{
    public class LoginResult
    {
        /// <summary>
        /// The token; MobileBridge.Login hands its failure texts here too.
        /// </summary>
        public string Token { get; }

        public LoginResult(string token)
        {
            Token = token;
        }
    }
}
