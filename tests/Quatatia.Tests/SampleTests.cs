using HTTP;
using UnityEngine;

namespace Quatatia.Tests
{
    /// <summary>The samples beside the game: the HTTP handler examples that the player's scene hosts on 127.0.0.1.</summary>
    public class SampleTests
    {
        [Fact]
        public void HttpExamples_KeepAliveGetsThreeAnswersAndTheHandlersAnswerOnTheirPaths()
        {
            using var game = new Game();
            var answers = new List<string>();
            // replaces Bootstrap's log callback for this test: the example logs each answer's status
            Application.RegisterLogCallback((text, stack, type) => { lock (answers) answers.Add(type + " " + text); });
            Assert.True(game.RunUntil(() => { lock (answers) return answers.Count(each => each == "Log 200") == 3; }));
            lock (answers) Assert.DoesNotContain(answers, each => each.StartsWith("Error") || each.StartsWith("Exception"));

            Response Get(string url)
            {
                var request = new Request("GET", url);
                var wait = request.Send();
                while (wait.MoveNext()) Thread.Sleep(5);
                Assert.Null(request.exception);
                return request.response;
            }

            var hello = UnityEngine.Object.FindObjectOfType<KeepAliveExample>().Url;
            Assert.Equal("Hello, World!", Get(hello).Text);
            var json = Get(hello.Replace("/hello", "/json"));
            Assert.Equal("{\"boo\":\"ya!\"}", json.Text);
            Assert.StartsWith("application/json", json.headers.Get("Content-Type"));
        }
    }
}
