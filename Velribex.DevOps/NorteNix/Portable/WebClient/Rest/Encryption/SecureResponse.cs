namespace NorteNix.Portable.WebClient.Rest.Encryption
{
    /// <summary>
    /// A service's answer; a successful one carries an encrypted payload.
    /// </summary>
    public class SecureResponse
    {
        public bool Success { get; set; }

        public string Message { get; set; }

        public SecurePayload Payload { get; set; }
    }
}
