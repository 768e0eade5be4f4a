/*
 * Drives the service's routes in memory through the routing handler, each test on its own temp
 * copy of the shipped INI. Load patches chosen lines of that copy and builds Settings from it.
 * Send posts multipart form fields and decodes the JSON reply, checking that the HTTP status
 * matches the reply's status. Get reads single keys back from the rewritten file. The tests cover
 * config and tray-map updates, JS logging, locale, page-list checks and the rendering cache. A
 * final test opens a real self-hosted server on free ports to check repeated requests, CORS
 * headers and 404.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Runtime.Serialization.Json;
using System.Threading.Tasks;
using ClientService;
using Module.Data;
using Module.Setting;
using Router;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The service's routes through RoutingHandler.GetInstance(settings), as Runner joins them, on
    /// settings loaded from a copy of the shipped SDPClient.ini in a temp folder. Kept in one class:
    /// Settings.SettingFileName and the rendering cache are process-wide.
    /// </summary>
    [Collection("Settings")]
    public class ServiceTests : IDisposable
    {
        /// <summary>
        /// A fresh folder per test: xUnit creates a new instance of the class for each test, so
        /// tests never share an INI.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), "servicetests_" + Guid.NewGuid().ToString("N"));
        private readonly string ini;

        public ServiceTests()
        {
            Directory.CreateDirectory(dir);
            ini = Path.Combine(dir, "SDPClient.ini");
            // The shipped INI is copied from the test output folder; File.Copy throws if it is
            // missing there.
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SDPClient.ini"), ini);
        }

        public void Dispose()
        {
            // An IOException, as from a file still held open in the folder, is ignored so cleanup
            // never fails a test.
            try { Directory.Delete(dir, true); } catch (IOException) { }
        }

        /// <summary>Loads the temp INI after replacing the given "key=value" lines in it.</summary>
        private Settings Load(params string[] changes)
        {
            var lines = File.ReadAllLines(ini).ToList();
            foreach (string change in changes)
            {
                // The key keeps its '=', so "CacheMode=2" replaces the first line starting with
                // "CacheMode=" and not a line for a longer key with the same start. A key absent
                // from the file gives FindIndex -1, and the list indexer then throws.
                string key = change.Substring(0, change.IndexOf('=') + 1);
                lines[lines.FindIndex(l => l.StartsWith(key))] = change;
            }
            File.WriteAllLines(ini, lines);
            // The Settings are built after the write, so they see the patched values.
            return new Settings(ini);
        }

        /// <summary>
        /// Sends one request through the routing handler in memory, with no socket. Each field
        /// splits at its first '=' into name and value, so a JSON value may itself contain '=';
        /// with no fields the request has no body.
        /// </summary>
        private static async Task<ResponseData> Send(Settings settings, HttpMethod method, string path, params string[] fields)
        {
            using (var client = new HttpClient(RoutingHandler.GetInstance(settings)))
            {
                var request = new HttpRequestMessage(method, "http://localhost" + path);
                if (fields.Length > 0)
                {
                    var form = new MultipartFormDataContent();
                    foreach (string field in fields)
                    {
                        int eq = field.IndexOf('=');
                        form.Add(new StringContent(field.Substring(eq + 1)), field.Substring(0, eq));
                    }
                    request.Content = form;
                }
                using (var response = await client.SendAsync(request))
                {
                    var data = ReadResponse(await response.Content.ReadAsStreamAsync());
                    // The HTTP status must mirror the JSON status: 200 for Success and 500 for
                    // every other status.
                    Assert.Equal(data.status == StatusCode.Success ? HttpStatusCode.OK : HttpStatusCode.InternalServerError, response.StatusCode);
                    return data;
                }
            }
        }

        private static ResponseData ReadResponse(Stream json)
        {
            return (ResponseData)new DataContractJsonSerializer(typeof(ResponseData)).ReadObject(json);
        }

        private static string Get(string file, string key)
        {
            // Trims a U+FEFF at line start so a byte order mark read as text does not hide the
            // first key. Returns null when the key is absent, and SingleOrDefault throws if the
            // key appears twice.
            return File.ReadAllLines(file).Select(l => l.TrimStart('\uFEFF')).Where(l => l.StartsWith(key + "=")).Select(l => l.Substring(key.Length + 1)).SingleOrDefault();
        }

        [Fact]
        public async Task PostConfig_MergesIntoSettingsAndRewritesIni()
        {
            var settings = Load();

            // Two known keys and one unknown key; the unknown one must not reach the file.
            var data = await Send(settings, HttpMethod.Post, "/config", "config={\"CacheTime\":\"600\",\"Resolution\":\"300\",\"NoSuchKey\":\"1\"}");

            Assert.Equal(StatusCode.Success, data.status);
            // The live settings change as well, and CacheTime is held there as a number.
            Assert.Equal(600, settings.GetProperty(Module.Constants.C_PROPERTY_CACHE_TIME));
            Assert.Equal("600", Get(ini, "CacheTime"));
            Assert.Equal("300", Get(ini, "Resolution"));
            // keys not in the input keep their values from the file
            Assert.Equal("44580", Get(ini, "PortNo"));
            Assert.Equal("", Get(ini, "LogFolder"));
            // An input key with no line in the file is dropped rather than appended.
            Assert.Null(Get(ini, "NoSuchKey"));
        }

        [Theory]
        [InlineData("{\"CacheTime\"}")]          // an entry without ':'
        [InlineData("{\"SmoothingMode\":\"x\"}")] // not a number
        public async Task PostConfig_BadInput_GivesUpdateConfigErrorAndLeavesIni(string config)
        {
            var settings = Load();
            string before = File.ReadAllText(ini);

            var data = await Send(settings, HttpMethod.Post, "/config", "config=" + config);

            Assert.Equal(StatusCode.UpdateConfig_Error, data.status);
            // The file is byte-for-byte unchanged, so a bad entry rejects the whole update rather
            // than writing part of it.
            Assert.Equal(before, File.ReadAllText(ini));
        }

        [Fact]
        public async Task PostConfig_UpdateConfigModeZero_LeavesIniAlone()
        {
            var settings = Load("UpdateConfigMode=0");
            string before = File.ReadAllText(ini);

            var data = await Send(settings, HttpMethod.Post, "/config", "config={\"CacheTime\":\"600\"}");

            Assert.Equal(StatusCode.Success, data.status);
            Assert.Equal(before, File.ReadAllText(ini));
            // With UpdateConfigMode=0 the request still succeeds, yet neither the file nor the
            // live cache time (still 1800, not 600) changes.
            Assert.Equal(1800, settings.GetProperty(Module.Constants.C_PROPERTY_CACHE_TIME));
        }

        [Fact]
        public async Task PostTraymap_WritesTraymapIni()
        {
            // traymap.ini lives beside the test binaries, not in the temp folder, so it is deleted
            // before the test and in finally to keep runs apart.
            string map = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "traymap.ini");
            File.Delete(map);
            try
            {
                // Two printer objects joined by a comma, not wrapped in an array.
                var data = await Send(Load(), HttpMethod.Post, "/traymap", "traymap={\"Printer A\":{\"Tray1\":\"15\",\"Manual\":\"4\"}},{\"Printer B\":{\"Auto\":\"7\"}}");

                Assert.Equal(StatusCode.Success, data.status);
                var lines = File.ReadAllLines(map).Select(l => l.TrimStart('\uFEFF')).ToList();
                // Each printer becomes a section with its trays as key=value lines in input order,
                // followed by a blank line.
                Assert.Equal(new[] { "[Printer A]", "Tray1=15", "Manual=4", "", "[Printer B]", "Auto=7", "" }, lines);

                // one object holding both printers
                File.Delete(map);
                data = await Send(Load(), HttpMethod.Post, "/traymap", "traymap={\"Printer C\":{\"Tray2\":\"1\",\"Manual\":\"4\"},\"Printer D\":{\"Auto\":\"7\"}}");
                Assert.Equal(StatusCode.Success, data.status);
                lines = File.ReadAllLines(map).Select(l => l.TrimStart('\uFEFF')).ToList();
                Assert.Equal(new[] { "[Printer C]", "Tray2=1", "Manual=4", "", "[Printer D]", "Auto=7", "" }, lines);

                // Input that is not JSON gives UpdateTraymap_Error.
                data = await Send(Load(), HttpMethod.Post, "/traymap", "traymap=x");
                Assert.Equal(StatusCode.UpdateTraymap_Error, data.status);
            }
            finally
            {
                File.Delete(map);
            }
        }

        [Fact]
        public async Task PostLog_WritesJsLogToTheLogFile()
        {
            // DEBUG level with the temp folder as the log folder, so the page's message is written
            // where the test can read it.
            var settings = Load("LogLevel=DEBUG", "LogFolder=" + dir);

            var data = await Send(settings, HttpMethod.Post, "/log", "js_log=message from the page");

            Assert.Equal(StatusCode.Success, data.status);
            // Sharing ReadWrite and Delete lets the read succeed while the service's logger still
            // has the file open.
            using (var reader = new StreamReader(new FileStream(Path.Combine(dir, "SDPClientService.log"), FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete)))
            {
                Assert.Contains("message from the page", reader.ReadToEnd());
            }
        }

        [Fact]
        public async Task GetLocale_GivesTheUiCulture()
        {
            var data = await Send(Load(), HttpMethod.Get, "/locale");

            Assert.Equal(StatusCode.Success, data.status);
            // The reply carries the name of the service's UI culture, which in this process is the
            // test's own.
            Assert.Equal(System.Globalization.CultureInfo.CurrentUICulture.Name, data.locale);
        }

        [Theory]
        [InlineData("0")]
        [InlineData("5-3")]
        [InlineData("3-")]
        [InlineData("1,x")]
        public async Task PostPrint_BadPrintPages_GivesE_PRINT_PAGES(string printpages)
        {
            // Each value is a malformed page list: zero, a descending range, an open range and a
            // non-number.
            var data = await Send(Load(), HttpMethod.Post, "/print", "printer=none", "printpages=" + printpages);

            Assert.Equal(StatusCode.E_PRINT_PAGES, data.status);
        }

        [Theory]
        [InlineData("1", StatusCode.Rendering_NoCache)]
        [InlineData("0", StatusCode.Rendering_Error)]
        public async Task PostRenderingPage_UnknownManagenum(string pagenum, StatusCode expected)
        {
            // A managenum that was never cached: page 1 reports no cache, while page 0 reports a
            // rendering error.
            var data = await Send(Load(), HttpMethod.Post, "/print/rendering/" + pagenum, "managenum=" + Guid.NewGuid(), "pagenum=" + pagenum);

            Assert.Equal(expected, data.status);
        }

        [Fact]
        public async Task DeleteRendering_ByManagenumAndAll_DropTheCache()
        {
            var settings = Load();
            // Two managenums, so that deleting one can be shown to leave the other cached.
            string one = Guid.NewGuid().ToString(), two = Guid.NewGuid().ToString();
            foreach (string managenum in new[] { one, two })
            {
                // the print data is cached before it is parsed, so even data that cannot be previewed stays cached
                using (var client = new HttpClient(RoutingHandler.GetInstance(settings)))
                {
                    var form = new MultipartFormDataContent();
                    form.Add(new StringContent(managenum), "managenum");
                    // Four bytes that are no print data; they are still cached, as the comment
                    // above says.
                    form.Add(new ByteArrayContent(new byte[] { 1, 2, 3, 4 }), "data", "data.bin");
                    (await client.PostAsync("http://localhost/print/rendering", form)).Dispose();
                }
                // Any status but Rendering_NoCache shows that the entry is cached.
                Assert.NotEqual(StatusCode.Rendering_NoCache, (await Send(settings, HttpMethod.Post, "/print/rendering/1", "managenum=" + managenum, "pagenum=1")).status);
            }

            // Deleting by managenum drops only that entry.
            Assert.Equal(StatusCode.Success, (await Send(settings, HttpMethod.Delete, "/print/rendering/" + one)).status);
            Assert.Equal(StatusCode.Rendering_NoCache, (await Send(settings, HttpMethod.Post, "/print/rendering/1", "managenum=" + one, "pagenum=1")).status);
            Assert.NotEqual(StatusCode.Rendering_NoCache, (await Send(settings, HttpMethod.Post, "/print/rendering/1", "managenum=" + two, "pagenum=1")).status);

            // Deleting without a managenum drops every entry, including the one that survived
            // above.
            Assert.Equal(StatusCode.Success, (await Send(settings, HttpMethod.Delete, "/print/rendering")).status);
            Assert.Equal(StatusCode.Rendering_NoCache, (await Send(settings, HttpMethod.Post, "/print/rendering/1", "managenum=" + two, "pagenum=1")).status);
        }

        [Fact]
        public async Task DeleteRendering_FileCacheUnknownManagenum_GivesDeleteCacheError()
        {
            // In CacheMode=2, deleting a managenum that was never cached gives DeleteCache_Error.
            var data = await Send(Load("CacheMode=2"), HttpMethod.Delete, "/print/rendering/" + Guid.NewGuid());

            Assert.Equal(StatusCode.DeleteCache_Error, data.status);
        }

        [Fact]
        public async Task HttpSelfHostServer_ServesRequestsInARow_Cors_And404()
        {
            var settings = Load();
            // HTTP and HTTPS each get their own free port.
            var server = new HttpSelfHostServer(
                new HttpConfigration(new Uri("http://localhost:" + FreePort()), new Uri("https://localhost:" + FreePort())),
                RoutingHandler.GetInstance(settings));
            await server.OpenAsync(settings.GetLogger());
            // The server must already be listening once OpenAsync completes.
            Assert.True(server.IsListening);
            try
            {
                using (var client = new HttpClient() { BaseAddress = server.Configuration.BaseAddress, Timeout = TimeSpan.FromSeconds(10) })
                {
                    // Two requests in a row check that the listener keeps serving after the first
                    // one.
                    for (int i = 0; i < 2; i++)
                    {
                        using (var response = await client.GetAsync("/locale"))
                        {
                            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
                            Assert.Equal(StatusCode.Success, ReadResponse(await response.Content.ReadAsStreamAsync()).status);
                            Assert.Equal("*", response.Headers.GetValues("Access-Control-Allow-Origin").Single());
                        }
                    }

                    // An OPTIONS preflight gets 200 along with the allowed methods, headers and
                    // origin.
                    using (var response = await client.SendAsync(new HttpRequestMessage(HttpMethod.Options, "/print")))
                    {
                        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
                        Assert.Equal("GET,POST,DELETE", response.Headers.GetValues("Access-Control-Allow-Methods").Single());
                        Assert.Equal("Content-Type,X-SDP-Version", response.Headers.GetValues("Access-Control-Allow-Headers").Single());
                        Assert.Equal("*", response.Headers.GetValues("Access-Control-Allow-Origin").Single());
                    }

                    // A path with no route gives 404 instead of a JSON status.
                    using (var response = await client.GetAsync("/no/such/path"))
                    {
                        Assert.Equal(HttpStatusCode.NotFound, response.StatusCode);
                    }
                }
            }
            finally
            {
                // the listener is released when the daemon's current wait ends
                server.CloseAsync();
            }
        }

        private static int FreePort()
        {
            // Port 0 lets the operating system choose a free port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            // Stopped before returning, so the server can bind the port itself.
            listener.Stop();
            return port;
        }
    }
}
