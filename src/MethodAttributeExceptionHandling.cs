/*
 * Turns exceptions thrown by Web API actions into error responses at two points: an exception
 * filter and a replacement action invoker. Both map BusinessLayerException and DataLayerException
 * to 400 Bad Request, using the exception's description as the message and its code under
 * "ErrorCode". Any other exception gets 500 with a fixed message and ErrorCode 500. The filter
 * acts on the exception in the executed-action context, while the invoker inspects the task
 * returned by the base invoker.
 */
using System.Net;
using System.Net.Http;
using System.Web.Http;
using System.Web.Http.Filters;

namespace TempTestConsoleApplication
{
    /// <summary>
    /// This class is used to handle Global and Method Error handling
    /// </summary>
    public class MethodAttributeExceptionHandling : ExceptionFilterAttribute
    {
        /// <summary>
        /// Assigning Response replaces the unhandled exception with this reply. A CustomException
        /// that is neither of the two subtypes falls through to the 500 branch.
        /// </summary>
        public override void OnException(HttpActionExecutedContext actionExecutedContext)
        {
                if (actionExecutedContext.Exception as BusinessLayerException != null)
                {
                    var businessExp = actionExecutedContext.Exception as BusinessLayerException;
                    // HttpError is a dictionary, so the collection initializer stores the code as
                    // an extra key beside the message.
                    var httpError = new HttpError(businessExp.ErrorDescription) { { "ErrorCode", businessExp.ErrorCode } };
                    actionExecutedContext.Response = actionExecutedContext.Request.CreateErrorResponse(HttpStatusCode.BadRequest, httpError);
                }
                else if (actionExecutedContext.Exception as DataLayerException != null)
                {
                    var databaseExp = actionExecutedContext.Exception as DataLayerException;
                    var httpError = new HttpError(databaseExp.ErrorDescription) { { "ErrorCode", databaseExp.ErrorCode } };
                    actionExecutedContext.Response = actionExecutedContext.Request.CreateErrorResponse(HttpStatusCode.BadRequest, httpError);
                }
                else
                {
                    // The code here is the integer 500, while the custom exceptions carry string
                    // codes, so the JSON type of ErrorCode differs between branches.
                    var httpError = new HttpError("Oops some internal Exception. Please contact your administrator") {{ "ErrorCode", 500 }};
                    actionExecutedContext.Response = actionExecutedContext.Request.CreateErrorResponse(HttpStatusCode.InternalServerError, httpError);
                }                
        }
    }
    /// <summary>
    /// This class used to handle Method Error Handling/ Global Error Handling
    /// </summary>
    public class CustomApiControllerActionInvoker : System.Web.Http.Controllers.ApiControllerActionInvoker
    {
        public override System.Threading.Tasks.Task<HttpResponseMessage> InvokeActionAsync(System.Web.Http.Controllers.HttpActionContext actionContext, System.Threading.CancellationToken cancellationToken)
        {
            // result.Exception is non-null only if the returned task has already faulted at this
            // point.
            var result = base.InvokeActionAsync(actionContext, cancellationToken);

            if (result.Exception != null && result.Exception.GetBaseException() != null)
            {
                // Only the first wrapped exception is examined. For example, an AggregateException
                // holding a DataLayerException yields a 400.
                var baseException = result.Exception.InnerExceptions[0];
                if (baseException as BusinessLayerException != null)
                {
                    var businessExp = baseException as BusinessLayerException;
                    var httpError = new HttpError(businessExp.ErrorDescription) { { "ErrorCode", businessExp.ErrorCode } };
                    // The error body is built now; Task.Run makes the response from it to match the
                    // return type.
                    return System.Threading.Tasks.Task.Run(() => actionContext.Request.CreateErrorResponse(HttpStatusCode.BadRequest, httpError));
                }
                    
                else if (baseException as DataLayerException != null)
                {
                    var databaseExp = baseException as DataLayerException;
                    var httpError = new HttpError(databaseExp.ErrorDescription) { { "ErrorCode", databaseExp.ErrorCode } };
                    return System.Threading.Tasks.Task.Run(() => actionContext.Request.CreateErrorResponse(HttpStatusCode.BadRequest, httpError));
                }
                else
                {
                    var httpError = new HttpError("Oops some internal Exception. Please contact your administrator") { { "ErrorCode", 500}};
                    return System.Threading.Tasks.Task.Run(() => actionContext.Request.CreateErrorResponse(HttpStatusCode.InternalServerError, httpError));
                }
            }
            // Tasks that succeeded or have not yet faulted are passed through unchanged.
            return result;
        }
    }
}
