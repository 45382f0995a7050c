using System.Linq;
using System.Web.Http;

namespace TempTestConsoleApplication
{
    public static class WebApiConfig
    {
        /// <summary>
        /// This function is meant for Registering Global Error Handing //Method Error Handling
        /// </summary>
        /// <param name="config">Takes config parameter of type HttpConfiguration</param>
        public static void Register(HttpConfiguration config)
        {
            // The template routes by action name rather than HTTP verb, so a URL like
            // api/Test/GetHandlerException selects the method.
            config.Routes.MapHttpRoute(
                name: "DefaultApi",
                routeTemplate: "api/{controller}/{action}");

            //This filter should be added to tell the applicaiton to serach for exception in Filter attribute
            //Global Error Handling
            config.Filters.Add(new MethodAttributeExceptionHandling());
            //Method Error Handling
            config.Services.Replace(typeof(System.Web.Http.Controllers.IHttpActionInvoker), new CustomApiControllerActionInvoker());

            //Removing Support for Xml formatter
            var appXmlType = config.Formatters.XmlFormatter.SupportedMediaTypes.FirstOrDefault(t => t.MediaType == "application/xml");
            // Without application/xml, clients asking for XML get JSON error bodies instead.
            config.Formatters.XmlFormatter.SupportedMediaTypes.Remove(appXmlType);
        }
       
    }
}
