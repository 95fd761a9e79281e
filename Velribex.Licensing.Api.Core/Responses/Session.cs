/*
 * Holds a session identifier, an optional token and its expiry time.
 */
namespace Velribex.Licensing.Api.Core.Responses
{
    public class Session
    {
        public Guid Id { get; set; }

        public string? Token { get; set; }

        public DateTime Expires { get; set; }
    }
}
