using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading;
using Ralbevio.AspNet.ReportingUI;
using Ralbevio.LannoRex.Update.Engine.Core;
using Xunit;

namespace Ralbevio.LannoRex.Update.Tests
{
    /// <summary>
    /// Job E5: the ASP.NET reporting UI, driven as the engine drives an IUpdateUI, posts its progress
    /// as JSON to the reporting address it is given.
    /// </summary>
    public class ProgressReportingUITests
    {
        [Fact]
        public void PostsProgressAndFinishToTheReportingUri()
        {
            int port = FreePort();
            var posts = new List<string>();
            var paths = new List<string>();
            using (var server = new HttpListener())
            {
                server.Prefixes.Add("http://127.0.0.1:" + port + "/");
                server.Start();
                var serving = new Thread(() =>
                {
                    try
                    {
                        while (server.IsListening)
                        {
                            HttpListenerContext c = server.GetContext();
                            using (var reader = new StreamReader(c.Request.InputStream))
                            {
                                string body = reader.ReadToEnd();
                                lock (posts)
                                {
                                    posts.Add(body);
                                    paths.Add(c.Request.Url.AbsolutePath);
                                    Monitor.PulseAll(posts);
                                }
                            }
                            c.Response.StatusCode = 200;
                            c.Response.Close();
                        }
                    }
                    catch (HttpListenerException) { }
                    catch (ObjectDisposedException) { }
                    catch (InvalidOperationException) { }
                }) { IsBackground = true };
                serving.Start();

                IUpdateUI ui = new ProgressReportingUI();
                ui.Open(new UpdateUIContext(1, 2));
                ui.Update(UpdateUIState.NotStarted, UpdateState.None, "ReportingUri:http://127.0.0.1:" + port, 0, 0);
                ui.Update(UpdateUIState.NotStarted, UpdateState.None, "ExecutionId:" + Guid.NewGuid(), 0, 0);
                WaitFor(posts, 1);
                ui.Update(UpdateUIState.Running, UpdateState.ExecutingCritical, null, 2, 3);
                WaitFor(posts, 2);
                ui.Finish(UpdateResult.Success, null, null);
                WaitFor(posts, 3);
                server.Stop();
            }

            Assert.All(paths, p => Assert.Equal("/api/IISProgressReport/Post", p));
            Assert.Contains("\"Summary\":\"Applying: 66%\"", posts[1]);
            Assert.Contains("\"PercentComplete\":66", posts[1]);
            Assert.Contains("\"UpdateNumber\":1", posts[1]);
            Assert.Contains("\"TotalUpdates\":2", posts[1]);
            Assert.Contains("\"Summary\":\"Update finished\"", posts[2]);
            Assert.Contains("\"PercentComplete\":100", posts[2]);
        }

        private static void WaitFor(List<string> posts, int count)
        {
            lock (posts)
            {
                DateTime end = DateTime.UtcNow.AddSeconds(20);
                while (posts.Count < count && DateTime.UtcNow < end)
                {
                    Monitor.Wait(posts, 500);
                }
                Assert.True(posts.Count >= count, "expected " + count + " posts, got " + posts.Count);
            }
        }

        private static int FreePort()
        {
            var l = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }
    }
}
