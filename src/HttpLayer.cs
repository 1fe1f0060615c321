/*
 * Sends every platform REST call as a POST through one shared HttpClient, serializing the payload
 * with the configured codec and decoding the reply by its media type. CallApiWithRouteAsync first
 * makes sure a regional route exists, then resolves the API path against it. CallApiAsync
 * serializes once and repeats MakeApiCall within the time and count limits of HttpRestSettings.
 * MakeApiCall turns each attempt, including network and decoding failures, into an ApiResponse
 * instead of throwing. Final failures go to the client's error handler, and the call returns null
 * when that handler does not throw.
 */
using Platform.Sdk.Codecs;
using Platform.Sdk.Models;
using Platform.Sdk.Models.Routing;
using Platform.Sdk.Util;
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace Platform.Sdk
{
    internal class HttpLayer
    {
        private readonly IClientLogger _logger;
        private readonly HttpRestSettings _restSettings;
        private readonly HttpRouter _router;
        private readonly ICodec _codec;
        private readonly TokenHolder _tokenHolder;
        private readonly string _userAgent;
        private readonly Client.HandleError _handleError;

        /// <summary>
        /// Built once in the constructor and reused for every call, so its timeout, handler and
        /// default headers apply to all requests of this layer.
        /// </summary>
        private readonly HttpClient _http;

        public HttpLayer(IClientLogger logger, HttpRouter router, HttpRestSettings restSettings, ICodec codec, TokenHolder tokenHolder, string userAgent, Client.HandleError handleError)
        {
           _logger = logger;
           _router = router;
           _restSettings = restSettings;
           _codec = codec;
           _tokenHolder = tokenHolder;
           _userAgent = userAgent;
           _handleError = handleError;

           _http = CreateHttpClient(_router.BypassSslValidation, _restSettings);
        }

      private async Task EnsureRoute()
      {
         if (_router.NewRouteNeeded())
         {
            // Calls CallApiAsync directly with the global query URL, since going through
            // CallApiWithRouteAsync would check the route again; no failure handler is passed.
            var result = await CallApiAsync<QueryRouteResponse>(_router.RouteQuery(), new QueryRouteRequest(_tokenHolder.AccessKey));

            _logger.Log($"route information: {result}");

            // NewRouteNeeded compares the current route by reference with the stage's global
            // route, so the query repeats only while that global route is still selected.
            _router.UpdateRoute(result);
         }
      }

      public async Task<TResponse> CallApiWithRouteAsync<TResponse>(string api, object payload, ErrorHandler failure = null)
         where TResponse : class
      {
         await EnsureRoute();

         var url = _router.RouteForApi(api);

         return await CallApiAsync<TResponse>(url, payload, failure); 
      }

        private async Task<TResponse> CallApiAsync<TResponse>(Uri requestUrl, object payload, ErrorHandler failure = null)
        where TResponse : class
        {
            try {
                // The payload is serialized once and the same buffer is resent on every retry; the
                // using block keeps it alive until the loop ends.
                using (ReusableBuffer payloadBuffer = _codec.Serialize(payload))
                {
                    // Record the starting time, this will be the time we stop trying.
                    // Serialization is not counted in this loop.
                    long startTime = Utils.CurrentTimeMS();

                    // Loop until we've timed out or gotten an actual response.
                    // We want to track the number of attempts to avoid hitting
                    // the failure endpoint too often.
                    var retryAttempts = 0;
                    // A retry happens only while the failure is retryable, less than
                    // HttpRetryTimeout has passed since the start and fewer than MaxHttpRetries
                    // retries have been made; with the defaults of 30 s, 5 and 1 s, a request that
                    // keeps getting 503 is sent six times unless the 30 s run out first.
                    while (true)
                    {
                        // Make the request.
                        var apiResponse = await MakeApiCall<TResponse>(requestUrl, payloadBuffer);

                        // If there was a response, return it. Done.
                        if (apiResponse.Response != null)
                        {
                            return apiResponse.Response;
                        }
                        else if (apiResponse.IsRetryable && (Utils.CurrentTimeMS() - startTime < _restSettings.HttpRetryTimeout.TotalMilliseconds) && (retryAttempts < _restSettings.MaxHttpRetries))
                        {
                            // Update the retry attempts. This is the number of times the request has been tried in total.
                            retryAttempts++;

                            await Task.Delay(_restSettings.HttpRetryDelay);
                            _logger.Log("Retry attempt " + retryAttempts);
                        }
                        else
                        {
                            // Break out of the loop, we've timed out or gotten a server error that we don't retry.
                            var httpResponse = apiResponse.HttpResponse ?? new HttpResponseMessage(HttpStatusCode.BadRequest);
                            // A failure without an HTTP response, such as a network error once
                            // retries end, gets a synthesized 400 so the handler always receives a
                            // message.
                            _handleError.HandleOrThrow(failure, httpResponse, apiResponse.Error);
                            // now we legitimately don't have a response
                            return null;
                        }
                    }
                }
            } catch (Exception e) when (!(e is PlatformException)) {
               // The filter lets PlatformException through, so one thrown by the error handler
               // above reaches the caller unchanged; any other exception, including a
               // serialization error, is reported as UnknownClientSideError with a synthesized
               // 400.
               _logger.Error($"Uncaught exception in API request: '{e}'");
               _handleError.HandleOrThrow(failure, new HttpResponseMessage(HttpStatusCode.BadRequest), 
                  new ErrorResponse(ErrorCodes.UnknownClientSideError, e.Message, e));
               return null;
            }
        }

        /// <summary>
        /// This function makes a call to the cloud in the background.
        /// </summary>
        /// <returns>The api call.</returns>
        /// <param name="requestUrl">Request URL.</param>
        /// <param name="payloadBuffer">Serialized payload, ready to go.</param>

        private async Task<ApiResponse<TResponse>> MakeApiCall<TResponse>(Uri requestUrl, ReusableBuffer payloadBuffer)
            where TResponse : class
        {
            using (var receiveBuffer = BufferPool.GetBuffer())
            {
               string responseMediaType;
               HttpResponseMessage response;
                try
                {
                    // Make the request!
                    var httpRequest = MakePostRequestMessage(requestUrl, payloadBuffer);
                    // ResponseHeadersRead returns as soon as the headers arrive; the body is then
                    // streamed into the pooled receive buffer.
                    response = await _http.SendAsync(httpRequest, HttpCompletionOption.ResponseHeadersRead);
                    // A new request message is built for every attempt, because HttpClient does
                    // not send the same HttpRequestMessage twice.
                    httpRequest.Dispose();

                    // Any exception in this block, including one from reading a missing
                    // Content-Type, is reported below as NetworkExceptionError with no HTTP
                    // response, which ApiResponse treats as retryable.
                    responseMediaType = response.Content.Headers.ContentType.MediaType;

                    // Copy content to our buffer and dispose of response(its stream).
                    await response.Content.CopyToAsync(receiveBuffer.Stream);
                    // Rewinds after the copy so deserialization reads the body from its start.
                    receiveBuffer.Position = 0;
                    response.Dispose();
                }
                catch (Exception e)
                {
                    _logger.Error("Network exception: " + e.Message);
                    return new ApiResponse<TResponse>(new ErrorResponse(ErrorCodes.NetworkExceptionError, e.Message, e), null);
                }

                // Only 200 counts as success; any other status, including other 2xx codes, is
                // decoded as an ErrorResponse.
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    try
                    {
                        var actualResponse = CodecUtil.Deserialize<TResponse>(responseMediaType, receiveBuffer);
                        return new ApiResponse<TResponse>(actualResponse, response);
                    }
                    catch (Exception e)
                    {
                        _logger.Error("Could not deserialize OK response:  " + e.Message);
                        // The 200 response is kept, so this decoding failure is not retryable: the
                        // status is not 503 and the code is DeserializationError.
                        return new ApiResponse<TResponse>(new ErrorResponse(ErrorCodes.DeserializationError, e.Message, e), response);
                    }
                }
                else
                {
                    _logger.Error($"Non-200 response: {response.StatusCode} for request: {requestUrl}");
                    try
                    {
                        var error = CodecUtil.Deserialize<ErrorResponse>(responseMediaType, receiveBuffer);
                        if (error == null)
                        {
                            error = new ErrorResponse(ErrorCodes.DeserializationError, response.ReasonPhrase);
                        }

                        return new ApiResponse<TResponse>(error, response);
                    }
                    catch (Exception e)
                    {
                        _logger.Error("Could not deserialize error response: " + e.Message);
                        return new ApiResponse<TResponse>(new ErrorResponse(ErrorCodes.DeserializationError, e.Message, e), response);
                    }
                }
            }
        }

        /// <summary>
        /// Every call is a POST carrying the user agent, an Accept header for the codec's media
        /// type, the JWT auth header when one is held and the route's service group header when one
        /// is set.
        /// </summary>
        private HttpRequestMessage MakePostRequestMessage(Uri requestUrl, ReusableBuffer payloadBuffer)
        {
            var request = new HttpRequestMessage(HttpMethod.Post, requestUrl) {
               Content = MakeHttpContent(payloadBuffer)
            };
            request.Headers.UserAgent.ParseAdd(_userAgent);
            request.Headers.Accept.TryParseAdd(_codec.GetMediaType().MediaType);
            _tokenHolder.AddAuthHeader(request);
            _router.AddHttpHeaders(request);
            return request;
        }

        private HttpContent MakeHttpContent(ReusableBuffer payloadBuffer)
        {
           if (payloadBuffer == null)
           {
              return null;
           }

           var segment = payloadBuffer.ContentSegment;
           var content = new ByteArrayContent(segment.Array, segment.Offset, segment.Count);
           content.Headers.ContentType = _codec.GetMediaType();
           return content;
        }

      /// <summary>
      /// Picks certificate handling from the stage: when it asks for a bypass, the callback accepts
      /// every server certificate and MaxConcurrentRequests caps connections; otherwise the
      /// platform defaults apply.
      /// </summary>
      private static HttpClient CreateHttpClient(bool bypassSslValidation, HttpRestSettings httpRestSettings)
      {
         HttpClient client = new HttpClient();
         
         HttpClientHandler handler = new HttpClientHandler();
         handler.AutomaticDecompression = DecompressionMethods.GZip;

         if(bypassSslValidation)
         {
            handler.MaxConnectionsPerServer = httpRestSettings.MaxConcurrentRequests;

            try
            {
               handler.ServerCertificateCustomValidationCallback = (request, certificate, chain, sslPolicyErrors) => { return true; };
               client = new HttpClient(handler);
            }
            catch (NotImplementedException)
            {
               // If the handler callback is not implemented on this runtime, the process-wide
               // ServicePointManager callback and connection limit are used instead, and the plain
               // HttpClient created at the top is kept, without the gzip handler.
               ServicePointManager.ServerCertificateValidationCallback = (sender, certificate, chain, sslPolicyErrors) => { return true; };
               // Sets max concurrent requests on ServicePointManager instead of using MaxConnectionsPerServer
               ServicePointManager.DefaultConnectionLimit = httpRestSettings.MaxConcurrentRequests;
            }
         }
         else
         {
            // MaxConnectionsPerServer is left at its default here, since connections are only limited when certificate validation is bypassed
            client = new HttpClient(handler);
         }

         // This timeout applies to each attempt separately; the retry loop's overall limit is
         // HttpRetryTimeout.
         client.Timeout = httpRestSettings.DefaultHttpTimeout;
         client.DefaultRequestHeaders.AcceptEncoding.ParseAdd("gzip");
         return client;
      }

   }

    /// <summary>
    /// Result of one attempt: either a decoded response or an error, plus the HTTP message when one
    /// was received.
    /// </summary>
    internal readonly struct ApiResponse<TResponse> where TResponse : class {
        public readonly TResponse Response;
        public readonly HttpResponseMessage HttpResponse;
        public readonly ErrorResponse Error;
        public readonly bool IsRetryable;

        public ApiResponse(TResponse response, HttpResponseMessage httpResponse) {
            Response = response;
            HttpResponse = httpResponse;
            Error = null;
            IsRetryable = false;
        }

        public ApiResponse(ErrorResponse error, HttpResponseMessage httpResponse) {
            Response = null;
            HttpResponse = httpResponse;
            Error = error;
            // Retryable when there is no HTTP response (a network failure), on 503 Service
            // Unavailable, or when the server's first error carries RetryRequest; successes are
            // never retryable.
            IsRetryable = httpResponse == null || httpResponse.StatusCode == HttpStatusCode.ServiceUnavailable || error.FirstError.code == ErrorCodes.RetryRequest;
        }
    }

}
