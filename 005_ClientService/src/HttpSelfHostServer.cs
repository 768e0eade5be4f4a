/*
 * Runs the HTTP server on HttpListener and feeds each incoming request through the handler chain
 * inherited from HttpServer. OpenAsync starts the listener on both configured prefixes. It then
 * starts a background loop that accepts one context at a time and hands it to a continuation that
 * runs ProcessContext. Requests are therefore answered while the loop waits for the next one.
 * CloseAsync cancels the shared token source and clears the flag, and the loop's follow-up task
 * then aborts the listener and releases the token source.
 */
using System;
using System.ComponentModel;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

using Fit.Windows.Client.Logging;
using Fit.Windows.Client.Util;

using Module.Logging;

namespace ClientService
{
    public sealed class HttpSelfHostServer : HttpServer
    {
        /// <summary>
        /// HttpListener for http request
        /// </summary>
        private HttpListener Listener { get; set; }

        /// <summary>
        /// サーバー稼働中の判定フラグセット・取得
        /// </summary>
        private bool isListening = false;
        /// <summary>
        /// True only when OpenAsync has set the flag and the listener itself still reports that it
        /// is listening. Runner polls this value to decide when to exit.
        /// </summary>
        public bool IsListening
        {
            get
            {
                return this.isListening && Listener.IsListening;
            }

            set
            {
                this.isListening = value;
            }
        }

        private Task Daemon { get; set; }

        private CancellationTokenSource CancellationTokenSource { get; set; }

        public HttpSelfHostServer(HttpConfigration configuration, HttpMessageHandler dispatcher)
            : base(configuration, dispatcher)
        {
        }

        private Task<IHttpContext> GetContextAsync(CancellationToken cancellationToken)
        {
            // The accept runs inside Task.Run, so the daemon loop receives a plain task it can
            // race against its timeout delay.
            return Task.Run(async () =>
            {
                var context = await Listener.GetContextAsync();
                return (IHttpContext)new HttpListenerContextWrapper(context);
            });
        }

        private async Task ProcessContext(IHttpContext context, CancellationToken cancellationToken)
        {
            // base.SendAsync passes the request to InnerHandler, which is the dispatcher. The
            // using blocks dispose the request and the response after the reply has been written.
            using (var request = context.GetRequest())
            using (var response = await base.SendAsync(request, cancellationToken))
            {
                // OPTIONSリクエストの場合は200を返す
                if (request.Method == HttpMethod.Options)
                {
                    // For a preflight OPTIONS request, whatever the dispatcher returned is turned
                    // into 200 with CORS headers. The max-age of 1728000 seconds is 20 days.
                    response.Headers.Add("Access-Control-Allow-Headers", "Content-Type,X-SDP-Version");
                    response.Headers.Add("Access-Control-Allow-Methods", "GET,POST,DELETE");
                    response.Headers.Add("Access-Control-Max-Age", "1728000");
                    response.StatusCode = HttpStatusCode.OK;
                }

                // Added to every response, including preflights, so browsers on any origin can
                // read the result.
                response.Headers.Add("Access-Control-Allow-Origin", "*");

                await context.SendResponse(response);
            }
        }

        public Task OpenAsync(ILogger logger)
        {
            this.CancellationTokenSource = new CancellationTokenSource();
            var cancellationToken = this.CancellationTokenSource.Token;
            return Task.Run(() =>
            {
                try
                {
                    this.Listener = new HttpListener();
                    this.Listener.Prefixes.Add(this.Configuration.BaseAddress.AbsoluteUri);
                    this.Listener.Prefixes.Add(this.Configuration.SSLAddress.AbsoluteUri);
                    this.Listener.Start();
                    this.IsListening = true;
                    // The returned task is the ContinueWith below, not the loop itself, so
                    // CloseAsync's caller waits until cleanup has run.
                    this.Daemon = Task.Run(async () =>
                    {
                        while (this.IsListening)
                        {
                            cancellationToken.ThrowIfCancellationRequested();
                            var contextTask = this.GetContextAsync(cancellationToken);
                            // The continuation is not awaited, so one request can still be
                            // processing while the loop accepts the next. If the token is
                            // cancelled before the accept completes, this continuation does not
                            // run.
                            contextTask.ContinueWith(async task =>
                            {
                                IHttpContext context = null;
                                try
                                {
                                    // task.Result rethrows an accept failure. In that case context
                                    // stays null and no error response is attempted.
                                    context = task.Result;
                                    await this.ProcessContext(context, cancellationToken);
                                }
                                catch (Exception e)
                                {
                                    logger.Warn("process request error");
                                    ExceptionLog.detailLog(logger, e);
                                    if (context != null)
                                    {
                                        try
                                        {
                                            // An error during processing is answered with a 500
                                            // and a short text body. A failure while sending that
                                            // reply is only logged.
                                            using (var errorResponse = new HttpResponseMessage(HttpStatusCode.InternalServerError) { Content = new StringContent("internal server error") })
                                            {
                                                await context.SendResponse(errorResponse);
                                            }
                                        }
                                        catch (Exception se)
                                        {
                                            ExceptionLog.detailLog(logger, se);
                                        }
                                    }
                                }
                            }, cancellationToken);

                            // wait about 10 sec
                            Task aliveConfirmationTask;
                            // The loop waits in 10-second slices until the accept task finishes
                            // first. While idle, it checks for cancellation once per slice, so
                            // cancellation is noticed within about 10 seconds.
                            do
                            {
                                cancellationToken.ThrowIfCancellationRequested();
                                aliveConfirmationTask = Task.Delay(TimeSpan.FromSeconds(10));
                            }
                            while (aliveConfirmationTask == await Task.WhenAny(aliveConfirmationTask, contextTask));
                        }
                    }, cancellationToken).ContinueWith(t =>
                        {
                            // Runs however the loop ended. Cancellation surfaces as the
                            // OperationCanceledException thrown by ThrowIfCancellationRequested.
                            this.CancellationTokenSource.Dispose();
                            this.CancellationTokenSource = null;
                            this.Listener.Abort();
                            this.Listener = null;
                            var status = t.IsCanceled;
                        });
                }
                catch (Win32Exception w)
                {
                    // HttpListenerException, which Start throws, derives from Win32Exception, so
                    // listener start failures land here.
                    logger.Warn("start HttpListener win32 error");
                    logger.Warn("native error code : 0x" + w.NativeErrorCode.ToString("X8"));

                    // magical number 32(0x20) : Another instance of this server already exists
                    if (w.NativeErrorCode == 32)
                        logger.Error("fail to start due to duplicate port number");
                    ExceptionLog.detailLog(logger, w);
                }
                catch (Exception e)
                {
                    logger.Warn("start HttpListener error");
                    ExceptionLog.detailLog(logger, e);
                    this.IsListening = false;
                }
            });
        }

        public Task CloseAsync()
        {
            // Assumes OpenAsync has already run, because the token source and Daemon are created
            // there.
            this.CancellationTokenSource.Cancel();
            this.IsListening = false;
            return this.Daemon;
        }
    }
}
