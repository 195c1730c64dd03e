using HTTP;
using HTTP.Server;

namespace Quatatia.Tests
{
    /// <summary>The samples beside the game: the HTTP handler examples answering requests from their host.</summary>
    public class SampleTests
    {
        [Fact]
        public void HttpHandlers_AnswerAGetOnTheirPaths()
        {
            var port = Game.FreePort();
            var server = new HttpServer(port);
            server.Register("/hello", new HelloWorldHandler());
            server.Register("/json", new AnotherHelloWorldHandler());
            server.Start();
            try
            {
                Response Get(string path)
                {
                    var request = new Request("GET", "http://127.0.0.1:" + port + path);
                    var wait = request.Send();
                    while (wait.MoveNext()) Thread.Sleep(5);
                    Assert.Null(request.exception);
                    return request.response;
                }

                Assert.Equal("Hello, World!", Get("/hello").Text);
                var json = Get("/json");
                Assert.Equal("{\"boo\":\"ya!\"}", json.Text);
                Assert.StartsWith("application/json", json.headers.Get("Content-Type"));
            }
            finally
            {
                server.Stop();
            }
        }
    }
}
