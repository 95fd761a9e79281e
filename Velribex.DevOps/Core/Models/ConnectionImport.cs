/*
 * Plain data for one imported connection: a numeric type, a name, a URL, a token and the token
 * expiry as text.
 */
namespace Velribex.DevOps.Core.Models
{
    public class ConnectionImport
    {
        public int Type { get; set; }
        public string Name { get; set; }
        public string URL { get; set; }
        public string PAT { get; set; }

        public string PATExpiry { get; set; }

    }
}
