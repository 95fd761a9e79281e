using System;

namespace NorteNix.Portable.WebClient.Core.Exceptions
{
    /// <summary>
    /// The server could not be reached or gave no answer.
    /// </summary>
    public class NoServerResponseException : Exception
    {
        public NoServerResponseException(string message, Exception innerException = null) : base(message, innerException)
        {
        }
    }
}
