using System;
using System.Net;
using System.Net.Http;
using System.Web.Http;

namespace TempTestConsoleApplication
{
    public class TestController : ApiController
    {
        public HttpResponseMessage GetMethodError()
        {
            try
            {
                throw new Exception("Get Custom error message from Method");
            }
            catch (Exception ex)
            {
                var httpError = new HttpError(ex.Message) {{"ErrorCode", 405}};

                // An HttpResponseException carries a finished response, so the 405 reply goes out
                // as built instead of through the exception filter and the custom invoker.
                throw new HttpResponseException(ControllerContext.Request.CreateErrorResponse(HttpStatusCode.MethodNotAllowed, httpError));
            }
        }

        /// <summary>
        /// With the global registration as well, this filter can run twice for this action; each
        /// run replaces Response with the same 400 reply.
        /// </summary>
        [MethodAttributeExceptionHandling] //-> This attribute should be added if we want to use the exception in the exception filter
        public HttpResponseMessage GetHandlerException()
        {
            throw new BusinessLayerException("4001", "Your account is in negative. please recharge");
        }
        public HttpResponseMessage GetGlobalErrorMessage()
        {
            int x = 0;
            // Raises DivideByZeroException, which matches neither custom type and so shows the
            // generic 500 reply.
            int res = 10 / x;
            return new HttpResponseMessage(HttpStatusCode.OK);
        }
    }
}
