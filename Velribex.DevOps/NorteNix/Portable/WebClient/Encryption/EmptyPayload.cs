namespace NorteNix.Portable.WebClient.Encryption
{
    /// <summary>
    /// The payload of a request that carries no data.
    /// </summary>
    public class EmptyPayload
    {
        public static EmptyPayload Empty => new EmptyPayload();
    }
}
