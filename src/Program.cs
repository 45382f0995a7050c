using System;
using System.Net.Http;
using System.Web.Http;
using System.Web.Http.SelfHost;

namespace TempTestConsoleApplication
{
    class Program
    {
        //The purpose of the program is to Show how the custom exception classes are used while handling any exception
        public static void Main()
        {
            var config = new HttpSelfHostConfiguration("http://Localhost:8080");

            WebApiConfig.Register(config);
            using (HttpSelfHostServer server = new HttpSelfHostServer(config))
            {
                // Blocks until the listener is open, so the prompt only appears once requests on
                // port 8080 can be served.
                server.OpenAsync().Wait();

                Console.WriteLine("Press Enter to quit.");

                // The server stays up until Enter is pressed; disposing it then closes the
                // listener.
                Console.ReadLine();
            }
        }
    }
}
