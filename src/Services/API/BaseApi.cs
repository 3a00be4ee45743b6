/*
 * Runs a single HTTP request through RestSharp and turns the outcome into a CommandResult.
 * CallAsync and Call share the same steps: build a client for the endpoint's scheme and authority,
 * build a request for the full URL, add the token header when one is given, add a JSON body when
 * one is given, execute, then map the response. A 200 body is read as the bare result type and
 * converted. Any other status is read as a serialized CommandResult that carries the server's
 * errors. Exceptions are logged through LogCrash and returned as error results.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Net;
using RestSharp;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Net.Http;
using System.Net.Http.Headers;
using RestSharp.Serializers;
using FENLEVIA.App.Models;
using FENLEVIA.App.Utilities;
using FENLEVIA.App.Utilities.Helpers;
using FENLEVIA.App.Abstractions.Services;

namespace FENLEVIA.App.Services.API
{
    public abstract class BaseApi : ICrash
    {
        private RestClient CreateClient(string endpoint, int timeout = 180)
        {
            var client = new RestClient(new Uri(endpoint).GetLeftPart(UriPartial.Authority));
            // Registers the Newtonsoft serializer for every JSON-like content type, so responses
            // labelled with any of them deserialize the same way.
            client.AddHandler("application/json", NewtonsoftJsonSerializer.Default);
            client.AddHandler("text/json", NewtonsoftJsonSerializer.Default);
            client.AddHandler("text/x-json", NewtonsoftJsonSerializer.Default);
            client.AddHandler("text/javascript", NewtonsoftJsonSerializer.Default);
            client.AddHandler("*+json", NewtonsoftJsonSerializer.Default);
            // Timeouts are given in seconds and converted to milliseconds, e.g. 120 becomes
            // 120000.
            client.ReadWriteTimeout = timeout * 1000;
            client.Timeout = timeout * 1000;

            return client;
        }
        private RestRequest CreateRequest(string endpoint, Method method, int timeout = 180)
        {
            // The request starts as XML and is switched to JSON only in SetContent when there is a
            // body, so GET calls carry no body.
            return new RestRequest(new Uri(endpoint), method, DataFormat.Xml)
            {
                ReadWriteTimeout = timeout * 1000,
                Timeout = timeout * 1000
            };
        }

        private void SetContent(RestRequest request, object obj)
        {
            if (obj != null)
            {
                request.RequestFormat = DataFormat.Json;
                request.JsonSerializer = NewtonsoftJsonSerializer.Default;
                request.AddJsonBody(obj);
            }
        }

        private void SetToken(RestRequest request, string token)
        {
            // The server reads the Base64 token from this custom header.
            request.AddHeader("X-LANVEVIK-TOKEN-MOBILE", token);
        }

        protected async Task<CommandResult<TResult>> CallAsync<TResult>(string endpoint, string token, object postData, Method method = Method.POST, int timeout = 120)
        {
            try
            {
                var client = CreateClient(endpoint, timeout);
                var request = CreateRequest(endpoint, method, timeout);

                if (token != null)
                {
                    SetToken(request, token);
                }

                SetContent(request, postData);

                // A faulted task is turned into a synthetic ExpectationFailed response carrying
                // the first inner exception message, so the code below handles a response object
                // instead of an exception.
                var response = await client.ExecuteTaskAsync(request).ContinueWith<IRestResponse>(t =>
                {
                    if (t.IsFaulted)
                    {
                        if (t.Exception != null)
                        {
                            return new RestResponse
                            {
                                StatusCode = HttpStatusCode.ExpectationFailed,
                                StatusDescription = t.Exception.Flatten().InnerExceptions.FirstOrDefault()?.Message,
                                Content = t.Exception.Flatten().InnerExceptions.FirstOrDefault()?.Message
                            };
                        }

                        return new RestResponse
                        {
                            StatusCode = HttpStatusCode.ExpectationFailed,
                            StatusDescription = "Falha ao buscar response"
                        };
                    }

                    return t.Result;
                });

                // Transport-level failures such as timeouts or refused connections stop here,
                // before the status code is checked.
                if (response.ResponseStatus != ResponseStatus.Completed)
                {
                    return new CommandResult<TResult>(new List<string> { response.ErrorException.Message });
                }

                if (response.StatusCode != HttpStatusCode.OK)
                {
                    // A non-200 reply is expected to hold a serialized CommandResult with the
                    // server's errors. If it does not parse, the HTTP status description becomes
                    // the only error.
                    try
                    {
                        return NewtonsoftJsonSerializer.Default.Deserialize<CommandResult<TResult>>(response);
                    }
                    catch (Exception exx)
                    {
                        LogCrash(exx, MethodBase.GetCurrentMethod().Name);

                        return new CommandResult<TResult>(new List<string> { response.StatusDescription });
                    }
                }
                // A 200 body holds just the result value, which the cast wraps in a CommandResult.
                return (CommandResult<TResult>)NewtonsoftJsonSerializer.Default.Deserialize<TResult>(response);

            }
            catch (Exception ex)
            {
                // Any other exception, including a malformed endpoint rejected by Uri, is logged
                // and returned as a one-message error result.
                LogCrash(ex, MethodBase.GetCurrentMethod().Name);

                return new CommandResult<TResult>(new List<string> { ex.Message });
            }
        }

        /// <summary>
        /// Blocking twin of CallAsync with the same steps and response mapping, except that there
        /// is no fault-to-response conversion around Execute.
        /// </summary>
        protected CommandResult<TResult> Call<TResult>(string endpoint, string token, object postData, Method method = Method.POST, int timeout = 120)
        {
            try
            {
                var client = CreateClient(endpoint, timeout);
                var request = CreateRequest(endpoint, method, timeout);

                if (token != null)
                {
                    SetToken(request, token);
                }

                SetContent(request, postData);

                var response = client.Execute(request);

                if (response.ResponseStatus != ResponseStatus.Completed)
                {
                    return new CommandResult<TResult>(new List<string> { response.ErrorException.Message });
                }

                if (response.StatusCode != HttpStatusCode.OK)
                {
                    try
                    {
                        return NewtonsoftJsonSerializer.Default.Deserialize<CommandResult<TResult>>(response);
                    }
                    catch (Exception exx)
                    {
                        LogCrash(exx, MethodBase.GetCurrentMethod().Name);

                        return new CommandResult<TResult>(new List<string> { response.StatusDescription });
                    }
                }
                return (CommandResult<TResult>)NewtonsoftJsonSerializer.Default.Deserialize<TResult>(response);

            }
            catch (Exception ex)
            {
                LogCrash(ex, MethodBase.GetCurrentMethod().Name);

                return new CommandResult<TResult>(new List<string> { ex.Message });
            }
        }

        public void LogCrash(Exception e, string subCategory)
        {
            // Logs under the runtime class name, e.g. "ApiService" for a derived instance, with
            // the given subcategory.
            Crash.Log(e, GetType().Name, subCategory);
        }

    }
}
