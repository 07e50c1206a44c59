/*
 * Exercises the public API's HTTP client against the local test server, connecting each test
 * through the factory with a fixed credential. The tests check how status codes, error bodies,
 * query strings and file downloads turn into typed exceptions and objects. The server must be
 * started before connecting, and it records each raw URL so tests can inspect what was requested.
 */
using System;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Xunit;

namespace CYVANO.PublicAPI.Tests
{
    public class HttpTests
    {
        /// <summary>
        /// EnsureStarted can be called by every test; the server starts only once per process.
        /// </summary>
        private static IRepositoryConnection Connect()
        {
            TestServer.EnsureStarted();
            return RepositoryConnectionFactory.Create(TestServer.Address, new NetworkCredential("ivanov", "secret"));
        }

        /// <summary>
        /// The server answers /in-messages/{id} with the id as its status, so passing the status as
        /// the message id drives each case; for example "404" comes back as NotFoundException. The
        /// 502 body is "not json", so an unlisted status with an unreadable body still becomes the
        /// general RestApiException.
        /// </summary>
        [Theory]
        [InlineData(401, typeof(NotAuthorizedException))]
        [InlineData(404, typeof(NotFoundException))]
        [InlineData(304, typeof(NotModifiedException))]
        [InlineData(502, typeof(RestApiException))]
        public async Task ErrorStatusesBecomeTypedExceptions(int status, Type expected)
        {
            using (var connection = Connect())
            {
                var ex = await Record.ExceptionAsync(() => connection.IncomingMessages.GetMessageAsync(status.ToString(), 3));
                Assert.IsType(expected, ex);
            }
        }

        [Fact]
        public async Task ServerErrorCarriesErrorContract()
        {
            using (var connection = Connect())
            {
                // Status 500 arrives with a JSON error body, and each of its five fields must
                // surface on the exception.
                var ex = await Assert.ThrowsAsync<RestApiException>(() => connection.IncomingMessages.GetMessageAsync("500"));
                Assert.Equal(new[] { "Boom", "E42", "GET", "in-messages", "R9" },
                    new[] { ex.Message, ex.Code, ex.Method, ex.Resource, ex.RequestId });
            }
        }

        [Fact]
        public async Task NotModifiedStreamGivesNullOrThrowsWhenAsked()
        {
            using (var connection = Connect())
            {
                // The stream resource always answers 304; by default that yields null, and only
                // with throwIfNotModified does it throw.
                Assert.Null(await connection.IncomingMessages.Stream.GetChunkAsync(5));
                await Assert.ThrowsAsync<NotModifiedException>(() => connection.IncomingMessages.Stream.GetChunkAsync(5, throwIfNotModified: true));
            }
        }

        [Fact]
        public async Task OutgoingMessagesOrderedByIdSortById()
        {
            using (var connection = Connect())
            {
                await connection.OutgoingMessages.List.OrderBy(m => m.Id).GetPageAsync(0, 10);
                // Requests is searched by content because other tests share the queue; the
                // trailing "&" checks that the sortby value ends exactly at Id.
                Assert.Contains(TestServer.Requests, url => url.StartsWith("/api/v1/out-messages?") && url.Contains("sortby=Id&"));
            }
        }

        [Fact]
        public async Task QuotedFileNameLosesItsQuotes()
        {
            using (var connection = Connect())
            {
                // The server sends the Content-Disposition name in quotes; the expected name has
                // them removed and keeps the inner space.
                var file = await connection.OutgoingMessages.GetMessageXmlAsync("M1");
                Assert.Equal("M1 reply.xml", file.Name);
                Assert.Equal("<reply/>", System.Text.Encoding.UTF8.GetString(file.ToByteArray()));
            }
        }

        [Fact]
        public async Task FileFromResponseOrStreamReadsMoreThanOnce()
        {
            using (var connection = Connect())
            {
                var fromResponse = await connection.OutgoingMessages.GetMessageXmlAsync("M1");
                var fromStream = FileContent.FromStream("a.xml", new System.IO.MemoryStream(new byte[] { 1, 2, 3 }));
                // Reading each file twice shows its content can be read again and is not used up
                // by the first read.
                foreach (var file in new[] { fromResponse, fromStream })
                    Assert.Equal(file.ToByteArray(), file.ToByteArray());
                Assert.Equal(3, fromStream.ToByteArray().Length);
            }
        }
    }
}
