/*
 * Adapts one HttpListenerContext to HttpClient message types. GetRequest turns the listener's
 * incoming request into an HttpRequestMessage for the handler pipeline. SendResponse writes a
 * finished HttpResponseMessage back through the same listener context. The wrapper holds no state
 * beyond the context, so GetRequest must come before SendResponse, and SendResponse ends the
 * exchange by closing the listener response.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace ClientService
{
    interface IHttpContext
    {
        HttpRequestMessage GetRequest();
        Task<HttpResponseMessage> SendResponse(HttpResponseMessage response);
    }

    /// <summary>
    /// HttpListenerContextをHttpMessageHandlerに取り次ぐアダプタークラスです
    /// </summary>
    class HttpListenerContextWrapper : IHttpContext
    {
        private HttpListenerContext Context { get; set; }

        internal HttpListenerContextWrapper(HttpListenerContext context)
        {
            this.Context = context;
        }

        /// <summary>
        /// 受信したHttpListenerContextを基にHttpRequestMessageを生成します
        /// </summary>
        public HttpRequestMessage GetRequest()
        {
            var listenerRequest = Context.Request;

            var httpRequestMessage = new HttpRequestMessage();
            httpRequestMessage.Method = new HttpMethod(listenerRequest.HttpMethod);
            httpRequestMessage.RequestUri = listenerRequest.Url;
            httpRequestMessage.Version = listenerRequest.ProtocolVersion;
            // The body is wrapped as a stream rather than read here, so it is consumed only when a
            // handler reads the content.
            httpRequestMessage.Content = new StreamContent(listenerRequest.InputStream);

            // ヘッダー情報のセット
            var httpHeaders = new List<System.Net.Http.Headers.HttpHeaders>();
            httpHeaders.Add(httpRequestMessage.Headers);
            httpHeaders.Add(httpRequestMessage.Content.Headers);

            // Each listener header is offered first to the request headers and then to the content
            // headers. A content header such as Content-Type is refused by the request collection
            // and lands in the content collection. The break keeps a header from being added
            // twice, and a header refused by both collections is dropped.
            foreach (string key in listenerRequest.Headers)
            {
                var keyValue = new KeyValuePair<string, string>(key, listenerRequest.Headers[key]);

                foreach (System.Net.Http.Headers.HttpHeaders definition in httpHeaders)
                {
                    if (definition.TryAddWithoutValidation(keyValue.Key, keyValue.Value))
                    {
                        break;
                    }
                }
            }

            return httpRequestMessage;
        }

        public async Task<HttpResponseMessage> SendResponse(HttpResponseMessage response)
        {
            var originalResponse = Context.Response;
            originalResponse.StatusCode = (int)response.StatusCode;

            // Only response.Headers are copied in this loop; of the content headers, only
            // Content-Type is carried over below.
            var httpHeaders = new List<System.Net.Http.Headers.HttpHeaders>();
            httpHeaders.Add(response.Headers);

            foreach (var definition in httpHeaders)
            {
                foreach (var keyValue in definition)
                {
                    // A header with several values is added once per value, so every value reaches
                    // the listener response.
                    foreach (var value in keyValue.Value)
                    {
                        originalResponse.Headers.Add(keyValue.Key, value);
                    }
                }
            }

            // セットしないとCONTENT-LENGTHが付かないので.ToString()
            var contentHeader = response.Content.Headers;
            if (contentHeader.ContentType != null)
            {
                originalResponse.ContentType = contentHeader.ContentType.ToString();
            }

            // The body is copied before Close, because closing the listener response ends the
            // reply to the client.
            await response.Content.CopyToAsync(originalResponse.OutputStream);

            originalResponse.Close();
            return response;
        }
    }
}
