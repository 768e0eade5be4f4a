/*
 * Holds the plain HTTP and HTTPS addresses the listener registers and the list of delegating
 * handlers that HttpServer reads once, in its constructor.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;

namespace ClientService
{
    public class HttpConfigration
    {
        private List<DelegatingHandler> messageHandlers;

        public Uri BaseAddress { get; set; }
        public Uri SSLAddress { get; set; }

        /// <summary>
        /// Returns the live list rather than a copy, so handlers must be added before the
        /// HttpServer is constructed.
        /// </summary>
        public ICollection<DelegatingHandler> MessageHandlers
        {
            get
            {
                return this.messageHandlers;
            }
        }

        public HttpConfigration(Uri baseAddress, Uri sslAddress)
        {
            this.BaseAddress = baseAddress;
            this.SSLAddress = sslAddress;
            this.messageHandlers = new List<DelegatingHandler>();
        }
    }
}
