using System;
using System.Net.Http;

namespace NorteNix.Portable.WebClient
{
    /// <summary>
    /// One connection to a web service at a base address, shared by the service clients built on it.
    /// </summary>
    public abstract class WebClientBase : IDisposable
    {
        private HttpClient _httpClient;

        public string BaseUrl { get; }

        /// <summary>
        /// The version of the program that calls the service, sent with every request.
        /// </summary>
        public string ClientVersionNo => (System.Reflection.Assembly.GetEntryAssembly() ?? typeof(WebClientBase).Assembly).GetName().Version?.ToString() ?? "1.0.0.0";

        internal HttpClient HttpClient => _httpClient ??= new HttpClient { BaseAddress = new Uri(BaseUrl), Timeout = TimeSpan.FromSeconds(30) };

        protected WebClientBase(string baseUrl)
        {
            BaseUrl = baseUrl;
        }

        public virtual void Dispose()
        {
            _httpClient?.Dispose();
            _httpClient = null;
        }
    }
}
