/*
 * Builds HttpResponseMessage replies whose body is the JSON form of a ResponseParameter or a
 * ResponseData, produced with DataContractJsonSerializer. One overload takes the HTTP status from
 * the caller; the other derives it from ResponseData.status. When there is nothing to serialise,
 * or serialisation fails, the body is the text "no content".
 */
using Module.Data;
using Router.Response.Param;
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Runtime.Serialization.Json;

namespace Router.Response
{
    /// <summary>
    /// ResponseMessageを組み立てるクラス
    /// </summary>
    internal class ResponseCreator : IResponseCreator
    {
        public HttpResponseMessage Create(HttpStatusCode statusCode, ResponseParameter responseParameter)
        {
            string content = "no content";
            if (responseParameter != null)
            {
                using (MemoryStream stream = new MemoryStream())
                {
                    using (StreamReader reader = new StreamReader(stream))
                    {
                        try
                        {
                            DataContractJsonSerializer serializer
                                = new DataContractJsonSerializer(typeof(ResponseParameter));

                            serializer.WriteObject(stream, responseParameter);
                            // Rewinds the stream after writing so that the reader starts at the
                            // first JSON byte instead of at the end.
                            stream.Position = 0;

                            content = reader.ReadToEnd();
                        }
                        catch (Exception ex) { }
                    }
                }
            }

            // StringContent sends the text as UTF-8 plain text, so the JSON is not labelled
            // application/json.
            return new HttpResponseMessage()
            {
                StatusCode = statusCode,
                Content = new StringContent(content)
            };
        }

        public HttpResponseMessage Create(ResponseData responseData)
        {
            string content = CreateContent(responseData);
            HttpStatusCode httpStatus = CreateHTTPStatus(responseData);
            return new HttpResponseMessage()
            {
                StatusCode = httpStatus,
                Content = new StringContent(content)
            };
        }

        private string CreateContent(ResponseData responseData)
        {
            // Same serialisation as the first overload, applied to ResponseData; a null argument
            // yields "no content".
            string content = "no content";
            if (responseData != null)
            {
                using (MemoryStream stream = new MemoryStream())
                {
                    using (StreamReader reader = new StreamReader(stream))
                    {
                        try
                        {
                            DataContractJsonSerializer serializer
                                = new DataContractJsonSerializer(typeof(ResponseData));

                            serializer.WriteObject(stream, responseData);
                            stream.Position = 0;

                            content = reader.ReadToEnd();
                        }
                        catch (Exception ex) { }
                    }
                }
            }
            return content;
        }

        private HttpStatusCode CreateHTTPStatus(ResponseData responseData)
        {
            // Example: status Success gives 200, and any other StatusCode value gives 500.
            HttpStatusCode ret = HttpStatusCode.OK;
            //サーバ側で処理は成功しているが、印刷指示が失敗した場合も500を返す
            if (responseData.status != StatusCode.Success)
            {
                ret = HttpStatusCode.InternalServerError;
            }
            return ret;
        }
    }
}
