/*
 * Sends every REST call over one HttpClient that carries a fixed base address and a Basic
 * authorization header, and turns each response into a result or an exception. GetAsync, PostAsync
 * and GetFileAsync differ only in the HTTP method and in the success callback they hand to
 * ExecuteRequest. The first two parse the body as JSON into T; the file variant builds a
 * FileContent from the response. ExecuteRequest logs each outcome through the shared ILogger, maps
 * a few status codes to their own exceptions and wraps other failures in RestApiException.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace CYVANO.PublicAPI.Implementation
{
    internal sealed class HttpClientWrapper : IDisposable
    {
        private readonly HttpClient _http;
        private readonly ILogger _logger;

        public HttpClientWrapper(Uri baseAddress, NetworkCredential credential, ILogger logger)
        {
            _logger = logger;

            // The header value is Base64 of the ASCII bytes of "user:password". Encoding.ASCII
            // replaces non-ASCII characters with '?', so such credentials do not reach the server
            // as typed.
            var credentialBuffer = Encoding.ASCII.GetBytes($"{credential.UserName}:{credential.Password}");
            _http = new HttpClient
            {
                BaseAddress = baseAddress,
                DefaultRequestHeaders = { Authorization = new AuthenticationHeaderValue(
                    "Basic", Convert.ToBase64String(credentialBuffer)
                )},
            };

            _logger.Print($"REST API URL is {baseAddress}");
        }

        public async Task<T> GetAsync<T>(Request request, CancellationToken cancellationToken)
        {
            return await ExecuteRequest(HttpMethod.Get, request, cancellationToken, async responseMessage =>
            {
                var responseText = await responseMessage.Content.ReadAsStringAsync();
                return JsonConvert.DeserializeObject<T>(responseText);
            });
        }

        public async Task<T> PostAsync<T>(Request request, CancellationToken cancellationToken)
        {
            return await ExecuteRequest(HttpMethod.Post, request, cancellationToken, async responseMessage =>
            {
                var responseText = await responseMessage.Content.ReadAsStringAsync();
                return JsonConvert.DeserializeObject<T>(responseText);
            });
        }

        public async Task<FileContent> GetFileAsync(Request request, CancellationToken cancellationToken)
        {
            return await ExecuteRequest(HttpMethod.Get, request, cancellationToken, FileContent.FromHttpResponseAsync);
        }

        public void Dispose()
        {
            _http.Dispose();
        }

        private async Task<T> ExecuteRequest<T>(HttpMethod method, Request request, CancellationToken cancellationToken, Func<HttpResponseMessage, Task<T>> onSuccess)
        {
            var requestMessage = request.CreateRequestMessage(method);
            HttpResponseMessage responseMessage = null;

            try
            {
                // Request URLs begin with '/', so they resolve against the host of BaseAddress and
                // replace its path. A base path /prefix/ combined with /api/v1/version gives the
                // path /api/v1/version.
                responseMessage = await _http.SendAsync(requestMessage, cancellationToken);

                if (responseMessage.IsSuccessStatusCode)
                {
                    // The format {StatusCode:D} prints the numeric code, so a success logs a line
                    // such as "GET /api/v1/version -> 200 OK".
                    _logger.Print($"{method} {request.Url} -> {responseMessage.StatusCode:D} {responseMessage.ReasonPhrase}");
                    return await onSuccess(responseMessage);
                }

                // For non-success codes, 304 and 404 each get their own exception and 401 and 403
                // share one. Any other code has its body read as an ErrorContract JSON, whose Code
                // is logged and passed on in RestApiException.
                switch (responseMessage.StatusCode)
                {
                    case HttpStatusCode.NotModified:
                        _logger.Print($"{method} {request.Url} -> {responseMessage.StatusCode:D} {responseMessage.ReasonPhrase}");
                        throw new NotModifiedException($"Resource {requestMessage.RequestUri} is not modified");
                    case HttpStatusCode.NotFound:
                        _logger.Error($"{method} {request.Url} -> {responseMessage.StatusCode:D} {responseMessage.ReasonPhrase}");
                        throw new NotFoundException($"Resource {requestMessage.RequestUri} is not found");
                    case HttpStatusCode.Unauthorized:
                    case HttpStatusCode.Forbidden:
                        _logger.Error($"{method} {request.Url} -> {responseMessage.StatusCode:D} {responseMessage.ReasonPhrase}");
                        throw new NotAuthorizedException($"You are not authorized to access resource {requestMessage.RequestUri}");
                    default:
                        var responseText = await responseMessage.Content.ReadAsStringAsync();
                        var responseError = JsonConvert.DeserializeObject<ErrorContract>(responseText);

                        _logger.Error($"{method} {request.Url} -> {responseMessage.StatusCode:D} {responseMessage.ReasonPhrase} [{responseError.Code}]");
                        throw new RestApiException(responseError);
                }
            }
            catch (RepositoryConnectionException)
            {
                // An exception of type RepositoryConnectionException passes through unchanged, so
                // the caller sees its original type.
                throw;
            }
            catch (Exception e)
            {
                // Anything else is wrapped in RestApiException, such as an HttpRequestException
                // from the network, a cancellation, or a JSON parse failure in the success
                // callback or the error body. The message includes the status code only when a
                // response had arrived.
                var message = responseMessage != null
                    ? $"Request \"{requestMessage.Method} {requestMessage.RequestUri}\" failed to execute. response code was {responseMessage.StatusCode}"
                    : $"Request \"{requestMessage.Method} {requestMessage.RequestUri}\" failed to execute.";

                _logger.Error(message);
                throw new RestApiException(message, e);
            }
        }
    }
}
