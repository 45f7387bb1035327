/*
 * Sends JSON HTTP calls to the web service and wraps the outcome in ServiceResponse. The caller
 * first builds a request with CreateServiceRequest, which also stores an optional base URL on this
 * helper instance, and then passes it to ExecuteServiceRequest on the same instance.
 * ExecuteServiceRequest sends synchronously and either deserializes the JSON reply, returns raw
 * bytes for documents, or records failures in ErrorCollection instead of throwing.
 */
using System;
using Miromex.MWF.Business.Services;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using Miromex.MWF.Business.Entities;
using Newtonsoft.Json;

namespace Miromex.MWF.Business.Helpers
{
    public class ServiceHelper
    {
        private string _SecureToken { get; set; }
        /// <summary>
        /// Set by the latest CreateServiceRequest call on this instance. When it is null,
        /// ServiceUrl falls back to the settings.
        /// </summary>
        private Uri _APIBaseUrl { get; set; }
        private string ServiceToken
        {
            get
            {
                if (!string.IsNullOrEmpty(_SecureToken))
                {
                    return _SecureToken;
                }
                return ConfigurationHelper.WebServiceToken;
            }
        }
        private string LoginUserName
        {
            get
            {
                return SessionHelper.LoggedInUserInfo.UserName;

            }

        }

        private string LoginUserPassword
        {

            get
            {
                return SessionHelper.LoggedInUserInfo.Password;

            }
        }
        private string LoginUserDeviceToken
        {

            get
            {
                return SessionHelper.LoggedInUserInfo.DeviceToken;

            }
        }

        private string CurrentRequestId
        {
            get
            {

                return Guid.NewGuid().ToString().ToUpper();

            }
        }

        /// <summary>
        /// The base URL given to CreateServiceRequest, else built from the settings on every read.
        /// A null or relative WebServiceUrl throws here, inside ExecuteServiceRequest's try, and
        /// ends up as an error entry.
        /// </summary>
        private Uri ServiceUrl
        {
            get
            {
                return _APIBaseUrl ?? new Uri(ConfigurationHelper.Settings.WebServiceUrl);
            }
        }
        /// <summary>
        /// This overload sends the entity as the JSON body and uses an empty query dictionary,
        /// which adds nothing to the path. Both overloads overwrite this instance's token and
        /// base-URL fields.
        /// </summary>
        public ServiceRequest<T> CreateServiceRequest<T>(string actionVerb, string serviceLocation, T entity, string secureToken = null, Uri apiBaseUrl = null, bool IsDocument = false)
        {
            ServiceRequest<T> request = new ServiceRequest<T>();
            request.ApiRequest = serviceLocation;
            request.InputEntity = entity;
            request.QueryStringParams = new Dictionary<string, string>();
            request.ActionVerb = actionVerb;
            request.IsDocument = IsDocument;
            _SecureToken = secureToken;
            _APIBaseUrl = apiBaseUrl;
            return request;
        }
        /// <summary>
        /// In this query-string overload InputEntity stays at its default, so a POST built this way
        /// serializes a null body. A null dictionary adds no query string.
        /// </summary>
        public ServiceRequest<T> CreateServiceRequest<T>(string actionVerb, string serviceLocation, Dictionary<string, string> queryStringData, string secureToken = null, Uri apiBaseUrl = null, bool IsDocument = false)
        {
            ServiceRequest<T> request = new ServiceRequest<T>();
            request.ApiRequest = serviceLocation;
            request.QueryStringParams = queryStringData;
            request.ActionVerb = actionVerb;
            request.IsDocument = IsDocument;
            _SecureToken = secureToken;
            _APIBaseUrl = apiBaseUrl;
            return request;
        }



        public ServiceResponse<TResult> ExecuteServiceRequest<TRequest, TResult>(ServiceRequest<TRequest> request)
        {
            ServiceResponse<TResult> response = new ServiceResponse<TResult>();
            HttpResponseMessage resultResponse = null;
            try
            {
                // A fresh HttpClient is created for each call and disposed at the end.
                using (HttpClient httpClient = new HttpClient(new LoggingHandler(new HttpClientHandler())))
                {
                    HttpContent httpContent = new StringContent(JsonConvert.SerializeObject(request.InputEntity), Encoding.UTF8, "application/json");
                    httpClient.BaseAddress = ServiceUrl;
                    httpClient.DefaultRequestHeaders.Accept.Clear();
                    httpClient.DefaultRequestHeaders.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json"));
                    // The token saved by a successful login goes on every request. Before login it
                    // is empty and the header is skipped.
                    if (!string.IsNullOrEmpty(SessionHelper.BellatrixToken))
                    {
                        httpClient.DefaultRequestHeaders.Add("BellatrixToken", SessionHelper.BellatrixToken);
                    }
                    httpClient.DefaultRequestHeaders.Add("CurrentRequestId", Guid.NewGuid().ToString());
                    httpClient.Timeout = TimeSpan.FromMinutes(ConfigurationHelper.WebServiceRequestTimeoutMinutes);

                    if (request.ActionVerb.ToUpper() == "GET")
                    {
                        // .Result blocks until the reply arrives. Failures arrive wrapped in
                        // AggregateException, so the catch records that wrapper's message.
                        resultResponse = httpClient.GetAsync(request.ApiRequest + EncodeDictionary(request.ApiRequest, request.QueryStringParams)).Result;

                    }
                    else
                    {
                        resultResponse = httpClient.PostAsync(request.ApiRequest + EncodeDictionary(request.ApiRequest, request.QueryStringParams), httpContent).Result;
                    }
                    string apiResponse = string.Empty;

                    // Only 200 counts as success. For example, a 201 or 204 leaves apiResponse
                    // empty and ends in the serializing error below, carrying that status code.
                    if (resultResponse.StatusCode == System.Net.HttpStatusCode.OK && !request.IsDocument)
                    {
                        apiResponse = resultResponse.Content.ReadAsStringAsync().Result;
                    }
                    else if (resultResponse.StatusCode == System.Net.HttpStatusCode.OK && request.IsDocument)
                    {
                        // Documents return their bytes at once and skip the checks below, but the
                        // finally still disposes the reply.
                        response.BinaryResponse = resultResponse.Content.ReadAsByteArrayAsync().Result;
                        return response;
                    }
                    else if (resultResponse.StatusCode == System.Net.HttpStatusCode.Forbidden && !request.IsDocument)
                    {
                        // A 403 also leaves apiResponse empty, so the branch below adds a second
                        // entry and the call ends with two errors.
                        response.ErrorCollection.Add(new ServiceError()
                        {
                            ExceptionMessage = "Error while communicating with server.",
                            ErrorCode = (int)resultResponse.StatusCode
                        });
                    }


                    if (!string.IsNullOrEmpty(apiResponse) && !request.IsDocument)
                    {
                        // JSON that does not fit TResult throws here and becomes one catch entry.
                        response.Response = JsonConvert.DeserializeObject<TResult>(apiResponse);

                    }
                    else if (!request.IsDocument)
                    {
                        response.ErrorCollection.Add(new ServiceError()
                        {
                            ExceptionMessage = "Error In Serializing Response Data",
                            ExceptionStackTrace = apiResponse,
                            ErrorCode = (int)resultResponse.StatusCode
                        });

                    }
                    else if (request.IsDocument)
                    {
                        // A failed document call stores the body text as ErrorMessage and leaves
                        // ErrorCode at 0.
                        apiResponse = resultResponse.Content.ReadAsStringAsync().Result;
                        response.ErrorCollection.Add(new ServiceError()
                        {
                            ErrorMessage = apiResponse,
                        });
                    }

                }
                return response;
            }
            catch (Exception exc)
            {
                // Every exception becomes one error entry, including timeouts, URL errors and JSON
                // errors; with no reply at all the code is 0.
                response.ErrorCollection.Add(new ServiceError()
                {
                    ExceptionMessage = exc.Message,
                    ExceptionStackTrace = exc.StackTrace,
                    ErrorCode = resultResponse == null ? 0 : (int)resultResponse.StatusCode
                });
            }
            finally
            {
                if (resultResponse != null)
                {
                    resultResponse.Dispose();
                }
            }

            return response;
        }

        /// <summary>
        /// Builds the query suffix. It starts with '&amp;' if the path already contains '?',
        /// otherwise with '?', then appends key=value pairs joined by '&amp;', exactly as given.
        /// For example, api/Search with a=1 and b=2 gives ?a=1&amp;b=2. An empty dictionary gives
        /// an empty string once the lone separator is removed.
        /// </summary>
        private string EncodeDictionary(string apiUrl, Dictionary<string, string> dict)
        {
            if (dict != null)
            {
                StringBuilder builder = new StringBuilder();
                if (apiUrl.Contains("?"))
                {
                    builder.Append("&");
                }
                else
                {
                    builder.Append("?");
                }
                foreach (var item in dict)
                {
                    builder.Append(item.Key);
                    builder.Append("=");
                    builder.Append(item.Value);
                    builder.Append("&");
                }
                builder.Remove(builder.Length - 1, 1);
                return builder.ToString();
            }
            return string.Empty;
        }
    }
}
