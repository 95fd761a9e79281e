/*
 * Base for typed clients of one REST controller. A subclass names the controller and may add
 * headers, and each call posts JSON through the HttpClient owned by the shared WebClientBase.
 * Other answers are deserialized into the caller's type.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using NorteNix.Portable.WebClient.Core.Exceptions;
using Newtonsoft.Json;

namespace NorteNix.Portable.WebClient.Rest
{
    /// <summary>
    /// Calls the actions of one controller of a REST service as JSON posts.
    /// </summary>
    public abstract class RestServiceClientBase : IDisposable
    {
        protected WebClientBase WebClient { get; }

        protected abstract string ControllerName { get; }

        /// <summary>
        /// A new empty list on each read; a subclass overrides it to send extra headers with every
        /// post.
        /// </summary>
        protected virtual ICollection<KeyValuePair<string, string>> CustomHeaders => new List<KeyValuePair<string, string>>();

        protected string ClientVersionNo => WebClient.ClientVersionNo;

        protected RestServiceClientBase(WebClientBase client)
        {
            WebClient = client;
        }

        /// <summary>
        /// Posts the body to {BaseUrl}{ControllerName}/{action} and reads the answer; a server that
        /// cannot be reached or does not answer raises NoServerResponseException.
        /// </summary>
        protected async Task<T> ExecutePostRequestAsync<T>(string action, Func<object> body)
        {
            // The relative path resolves against the client's BaseAddress, so a BaseUrl with no
            // trailing slash has its last segment replaced by the controller name.
            using var request = new HttpRequestMessage(HttpMethod.Post, $"{ControllerName}/{action}")
            {
                Content = new StringContent(JsonConvert.SerializeObject(body()), Encoding.UTF8, "application/json")
            };
            foreach (var header in CustomHeaders)
            {
                request.Headers.TryAddWithoutValidation(header.Key, header.Value);
            }

            HttpResponseMessage response;
            try
            {
                response = await WebClient.HttpClient.SendAsync(request);
            }
            catch (Exception ex) when (ex is HttpRequestException || ex is TaskCanceledException)
            {
                // TaskCanceledException also covers the 30-second timeout that WebClientBase sets
                // on its HttpClient.
                throw new NoServerResponseException($"No response from {WebClient.BaseUrl}", ex);
            }

            using (response)
            {
                string content = await response.Content.ReadAsStringAsync();
                // An error status that carries a body is not thrown; that body is deserialized as
                // T, like a success.
                if (!response.IsSuccessStatusCode && string.IsNullOrWhiteSpace(content))
                {
                    throw new NoServerResponseException($"{WebClient.BaseUrl} answered {(int)response.StatusCode}");
                }
                return JsonConvert.DeserializeObject<T>(content);
            }
        }

        /// <summary>
        /// There is nothing to release here: the HttpClient belongs to WebClient, which disposes
        /// it.
        /// </summary>
        public virtual void Dispose()
        {
        }
    }
}
