// Replacement for Microsoft.VisualStudio.Services.WebApi and .Common (not served by any registry):
// a connection to an organisation URL authenticated with a personal access token, and the base of
// the HTTP clients, which GET the organisation's REST routes as JSON.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Microsoft.VisualStudio.Services.Common;
using Newtonsoft.Json;

namespace Microsoft.VisualStudio.Services.Common
{
    public class VssBasicCredential
    {
        internal AuthenticationHeaderValue Header { get; }

        public VssBasicCredential(string userName, string password)
        {
            Header = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(Encoding.UTF8.GetBytes($"{userName}:{password}")));
        }
    }

    /// <summary>
    /// The server refused a request; Area names the part of the API asked for.
    /// </summary>
    public class VssServiceException : Exception
    {
        public HttpStatusCode StatusCode { get; }
        public string Area { get; }

        public VssServiceException(string message, HttpStatusCode statusCode, string area) : base(message)
        {
            StatusCode = statusCode;
            Area = area;
        }
    }

    /// <summary>
    /// The server does not accept the personal access token.
    /// </summary>
    public class VssUnauthorizedException : VssServiceException
    {
        public VssUnauthorizedException(string message, string area) : base(message, HttpStatusCode.Unauthorized, area)
        {
        }
    }
}

namespace Microsoft.VisualStudio.Services.WebApi
{
    public class VssConnection : IDisposable
    {
        public Uri BaseUrl { get; }

        internal HttpClient HttpClient { get; }

        public VssConnection(Uri baseUrl, VssBasicCredential credentials)
        {
            BaseUrl = new Uri(baseUrl.ToString().TrimEnd('/') + "/");
            HttpClient = new HttpClient { BaseAddress = BaseUrl, Timeout = TimeSpan.FromMinutes(10) };
            HttpClient.DefaultRequestHeaders.Authorization = credentials.Header;
        }

        public T GetClient<T>() where T : VssHttpClientBase => (T)Activator.CreateInstance(typeof(T), this);

        public void Dispose() => HttpClient.Dispose();
    }

    public abstract class VssHttpClientBase
    {
        private readonly VssConnection _connection;
        private readonly string _area;

        protected VssHttpClientBase(VssConnection connection, string area)
        {
            _connection = connection;
            _area = area;
        }

        private class ListResult<T>
        {
            public List<T> Value { get; set; }
        }

        protected async Task<T> GetAsync<T>(string path)
        {
            using var response = await SendAsync(path, HttpCompletionOption.ResponseContentRead);
            return JsonConvert.DeserializeObject<T>(await response.Content.ReadAsStringAsync());
        }

        protected async Task<List<T>> GetListAsync<T>(string path) => (await GetAsync<ListResult<T>>(path)).Value ?? new List<T>();

        /// <summary>
        /// The body as it arrives; the caller owns and disposes the stream.
        /// </summary>
        protected async Task<Stream> GetStreamAsync(string path)
        {
            var response = await SendAsync(path, HttpCompletionOption.ResponseHeadersRead);
            return await response.Content.ReadAsStreamAsync();
        }

        private async Task<HttpResponseMessage> SendAsync(string path, HttpCompletionOption completion)
        {
            var response = await _connection.HttpClient.GetAsync(path, completion);
            if (response.IsSuccessStatusCode)
            {
                return response;
            }

            string message = $"{(int)response.StatusCode} {response.ReasonPhrase} for {_connection.BaseUrl}{path}";
            response.Dispose();
            if (response.StatusCode == HttpStatusCode.Unauthorized)
            {
                throw new VssUnauthorizedException(message, _area);
            }
            throw new VssServiceException(message, response.StatusCode, _area);
        }
    }
}
