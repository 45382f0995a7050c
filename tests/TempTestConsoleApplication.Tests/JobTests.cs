/*
 * Tests how the Web API back end turns exceptions into error replies. Most tests send requests
 * through an in-memory HttpServer built by WebApiConfig.Register, without opening a port. One test
 * runs the exception filter directly on hand-built contexts, and one clears the global filters so
 * only the action invoker can form the reply. One starts the built console program under mono and
 * calls it over port 8080. Every test ends in AssertError, which checks status, JSON content type,
 * Message and ErrorCode.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Web.Http;
using System.Web.Http.Controllers;
using System.Web.Http.Filters;
using Newtonsoft.Json.Linq;
using Xunit;

namespace TempTestConsoleApplication.Tests
{
    /// <summary>
    /// Only for the invoker test: no controller of the program throws DataLayerException.
    /// </summary>
    public class DataController : ApiController
    {
        /// <summary>
        /// Throws a DataLayerException.
        /// </summary>
        public HttpResponseMessage GetDataError()
        {
            // The code is passed as a string, so the expected ErrorCode in the invoker test is the
            // string "5001", not a number.
            throw new DataLayerException("5001", "Database is down");
        }
    }

    /// <summary>
    /// The jobs of Back end and the exception-handling rules they rest on.
    /// </summary>
    public class JobTests
    {
        /// <summary>
        /// The generic message expected whenever an exception is not one of the mapped kinds; the
        /// original exception text must never reach the reply.
        /// </summary>
        private const string InternalMessage = "Oops some internal Exception. Please contact your administrator";

        private static HttpResponseMessage Get(HttpConfiguration config, string path, string accept = "application/json")
        {
            // The client gets the server as its handler, so requests go straight into the Web API
            // pipeline in memory; the host and port in the URL only shape the path the routes see.
            using (var client = new HttpClient(new HttpServer(config)))
            {
                var request = new HttpRequestMessage(HttpMethod.Get, "http://localhost:8080/" + path);
                request.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue(accept));
                return client.SendAsync(request).Result;
            }
        }

        /// <summary>
        /// Builds a fresh configuration on each call, so no routes or filters carry over from one
        /// test to the next.
        /// </summary>
        private static HttpResponseMessage GetRegistered(string path, string accept = "application/json")
        {
            var config = new HttpConfiguration();
            WebApiConfig.Register(config);
            return Get(config, path, accept);
        }

        private static void AssertError(HttpResponseMessage response, HttpStatusCode status, string message, JToken errorCode)
        {
            Assert.Equal(status, response.StatusCode);
            Assert.Equal("application/json", response.Content.Headers.ContentType.MediaType);
            var body = JObject.Parse(response.Content.ReadAsStringAsync().Result);
            Assert.Equal(message, (string)body["Message"]);
            // DeepEquals compares token type as well as value: 405 becomes an integer token and
            // "4001" a string token, so a reply with ErrorCode "405" would fail the 405 test.
            Assert.True(JToken.DeepEquals(errorCode, body["ErrorCode"]), "ErrorCode was " + body["ErrorCode"]);
        }

        [Fact]
        public void GetMethodErrorGives405()
        {
            AssertError(GetRegistered("api/Test/GetMethodError"), HttpStatusCode.MethodNotAllowed, "Get Custom error message from Method", 405);
        }

        [Fact]
        public void GetHandlerExceptionGives400WithBusinessCode()
        {
            AssertError(GetRegistered("api/Test/GetHandlerException"), HttpStatusCode.BadRequest, "Your account is in negative. please recharge", "4001");
        }

        [Fact]
        public void GetGlobalErrorMessageGives500WithoutDetails()
        {
            AssertError(GetRegistered("api/Test/GetGlobalErrorMessage"), HttpStatusCode.InternalServerError, InternalMessage, 500);
        }

        [Fact]
        public void XmlRequestStillGetsJson()
        {
            // Asks for XML, yet AssertError still requires application/json, so the error reply
            // must ignore the Accept header.
            AssertError(GetRegistered("api/Test/GetHandlerException", "application/xml"), HttpStatusCode.BadRequest, "Your account is in negative. please recharge", "4001");
        }

        [Fact]
        public void InvokerTurnsDataLayerExceptionInto400()
        {
            var config = new HttpConfiguration();
            WebApiConfig.Register(config);
            // Without the global filter, only the invoker can give this reply.
            config.Filters.Clear();
            AssertError(Get(config, "api/Data/GetDataError"), HttpStatusCode.BadRequest, "Database is down", "5001");
        }

        [Fact]
        public void FilterMapsEachExceptionKind()
        {
            // Each call builds a fresh request with its own empty configuration and action
            // context, runs OnException on it and returns whatever response the filter set.
            Func<Exception, HttpResponseMessage> onException = exception =>
            {
                var request = new HttpRequestMessage();
                request.SetConfiguration(new HttpConfiguration());
                var context = new HttpActionExecutedContext(new HttpActionContext { ControllerContext = new HttpControllerContext { Request = request } }, exception);
                new MethodAttributeExceptionHandling().OnException(context);
                return context.Response;
            };
            AssertError(onException(new BusinessLayerException("4001", "Business")), HttpStatusCode.BadRequest, "Business", "4001");
            AssertError(onException(new DataLayerException("5001", "Data")), HttpStatusCode.BadRequest, "Data", "5001");
            // The exception text "secret" must not appear; an unmapped exception yields the
            // generic message with code 500.
            AssertError(onException(new InvalidOperationException("secret")), HttpStatusCode.InternalServerError, InternalMessage, 500);
        }

        [Fact]
        public void StartServesUntilEnter()
        {
            // Climbs five directories from the test output folder to the program's Debug build for
            // net48, which is then run under mono.
            var exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "..", "..", "src", "bin", "Debug", "net48", "TempTestConsoleApplication.exe");
            var start = new ProcessStartInfo("mono", "\"" + Path.GetFullPath(exe) + "\"")
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true
            };
            using (var process = Process.Start(start))
            {
                try
                {
                    // Reading the prompt first makes sure the server is listening before the
                    // request is sent; that request carries no Accept header.
                    Assert.Equal("Press Enter to quit.", process.StandardOutput.ReadLine());
                    using (var client = new HttpClient())
                    {
                        var response = client.GetAsync("http://localhost:8080/api/Test/GetGlobalErrorMessage").Result;
                        AssertError(response, HttpStatusCode.InternalServerError, InternalMessage, 500);
                    }
                    // An empty line acts as Enter; the program then has ten seconds to exit.
                    process.StandardInput.WriteLine();
                    Assert.True(process.WaitForExit(10000), "still running after Enter");
                }
                finally
                {
                    // Kills the process when an earlier assertion failed, so it does not keep port
                    // 8080 bound for later runs.
                    if (!process.HasExited)
                    {
                        process.Kill();
                    }
                }
            }
        }
    }
}
