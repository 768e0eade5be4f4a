/*
 * Forms the root of the message handler pipeline. The fold leaves the server's InnerHandler set to
 * the Dispatcher, and each configured handler also gets the Dispatcher as its own InnerHandler.
 */
using System.Net.Http;
using System.Linq;

namespace ClientService
{
    public class HttpServer : DelegatingHandler
    {
        public HttpConfigration Configuration { get; private set; }
        public HttpMessageHandler Dispatcher { get; private set; }

        public HttpServer(HttpConfigration configuration, HttpMessageHandler dispatcher)
        {
            this.Configuration = configuration;
            this.Dispatcher = dispatcher;

            // In each step the assignment expression evaluates to inner, so the accumulator stays
            // the Dispatcher the whole way through.
            this.InnerHandler = this.Configuration.MessageHandlers.Reverse()
                .Aggregate(this.Dispatcher, (inner, outer) => outer.InnerHandler = inner);
        }
    }
}
