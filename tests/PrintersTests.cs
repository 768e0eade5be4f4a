using System.IO;
using System.Net;
using System.Net.Http;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Threading;
using Module.Setting;
using Router;
using Xunit;

namespace Tests
{
    /// <summary>
    /// GET /printers through the service's routing handler. The printers are the two CUPS
    /// queues of stubs/winspool/setup-cups.sh, read through the print spooler stand-in.
    /// In the "Settings" collection: Settings.SettingFileName is process-wide.
    /// </summary>
    [Collection("Settings")]
    public class PrintersTests
    {
        [DataContract]
        private class Answer
        {
            [DataMember] public int status { get; set; }
            [DataMember] public string printer { get; set; }
        }

        [Theory]
        // every detail: name, driver, resolution (x:y when the axes differ), tray count, then name and number per tray
        [InlineData("?driverName=true&printerResol=true&trayInfo=true",
            "{\"P0\":\"Office_Laser,Acme Laser 600,600,3,auto,7,tray-1,257,manual,4\",\"P1\":\"Label_Printer,Acme Label 300,300:600,1,auto,7\"}")]
        // names only
        [InlineData("",
            "{\"P0\":\"Office_Laser\",\"P1\":\"Label_Printer\"}")]
        // a flag counts only when its value reads as a boolean
        [InlineData("?driverName=True&printerResol=1",
            "{\"P0\":\"Office_Laser,Acme Laser 600\",\"P1\":\"Label_Printer,Acme Label 300\"}")]
        public void GetPrinters_ListsTheDefaultQueueFirst(string query, string expected)
        {
            string dir = Path.Combine(Path.GetTempPath(), "PrintersTests");
            Directory.CreateDirectory(dir);
            Settings settings = new Settings(Path.Combine(dir, "SDPClient.ini"));

            using (HttpMessageInvoker client = new HttpMessageInvoker(RoutingHandler.GetInstance(settings)))
            using (HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Get, "http://localhost/printers" + query)
                { Content = new StreamContent(Stream.Null) })
            using (HttpResponseMessage response = client.SendAsync(request, CancellationToken.None).Result)
            {
                string body = response.Content.ReadAsStringAsync().Result;
                Answer answer = (Answer)new DataContractJsonSerializer(typeof(Answer))
                    .ReadObject(new MemoryStream(Encoding.UTF8.GetBytes(body)));

                Assert.Equal(HttpStatusCode.OK, response.StatusCode);
                Assert.Equal(0, answer.status);
                Assert.Equal(expected, answer.printer);
            }
        }
    }
}
