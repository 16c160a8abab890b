using System;
using System.Linq;
using System.Net.Http;
using Xunit;

namespace garnoLix.Tests
{
    /// <summary>
    /// The HTTP API's jobs, each a request to the program's own listener.
    /// </summary>
    public class ApiTests : Company, IClassFixture<Listener>
    {
        private readonly Listener listener;

        public ApiTests(Listener listener)
        {
            this.listener = listener;
        }

        private HttpResponseMessage Post(string path, string body = "", string user = User, string pass = Pass)
        {
            var encrypt = new EncryptDecrypt();
            var request = new HttpRequestMessage(HttpMethod.Post, listener.Address + path) { Content = new StringContent(body) };
            bool login = path == "/api/Login";
            request.Headers.Add("susr", login ? user : encrypt.Encrypt(user));
            request.Headers.Add("scre", login ? pass : encrypt.Encrypt(pass));
            using (var client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) })
            {
                return client.SendAsync(request).Result;
            }
        }

        private string Send(string path, string body = "", string user = User, string pass = Pass)
        {
            return Post(path, body, user, pass).Content.ReadAsStringAsync().Result;
        }

        [Fact]
        public void OtherPathAnswersOk()
        {
            var response = Post("/");

            Assert.Equal("{\"status\":\"OK\"}", response.Content.ReadAsStringAsync().Result);
            Assert.Equal("*", response.Headers.GetValues("Access-Control-Allow-Origin").Single());
        }
    }
}
