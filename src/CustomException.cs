using System;
using System.Net.Http;
using System.Web.Http;

namespace TempTestConsoleApplication
{
    /// <summary>
    /// This Exception class is base class for all custom exception
    /// </summary>
    public class CustomException : Exception
    {
        /// <summary>
        /// Both fields stay null unless a derived constructor sets them, since this base class has
        /// no constructor taking them.
        /// </summary>
        private string errorCode;
        private string errorDescription;

        /// <summary>
        /// Sent to the client as the "ErrorCode" entry of the HttpError body, so values should be
        /// short stable codes.
        /// </summary>
        public virtual string ErrorCode
        {
            get { return errorCode; }
            set { errorCode = value; }
        }
        /// <summary>
        /// Becomes the message of the error response; the base Exception.Message is left at its
        /// default and is not what clients see.
        /// </summary>
        public virtual string ErrorDescription
        {
            get { return errorDescription; }
            set { errorDescription = value; }
        }
    }
    /// <summary>
    /// This exception should be thrown when any error occurs in Business Layer
    /// </summary>
    public  class BusinessLayerException:CustomException
    {
        /// <summary>
        /// BusinessLayerException Constructor which takes Error code and Error Message
        /// </summary>
        /// <param name="errorCode">Takes error Code as input parameter</param>
        /// <param name="errorDescription">Takes Message as input parameter</param>
        public BusinessLayerException(string errorCode, string errorDescription)
        {
            // Set through the virtual properties, so a further subclass overriding them would see
            // these assignments.
            this.ErrorCode = errorCode;
            this.ErrorDescription = errorDescription;
        }
    }
    /// <summary>
    /// This exception should be thrown when any error occurs in DataLayer
    /// </summary>
    public class DataLayerException : CustomException
    {
        /// <summary>
        /// DataLayerException Constructor which takes Error code and Error Message
        /// </summary>
        /// <param name="errorCode">Takes error Code as input parameter</param>
        /// <param name="errorDescription">Takes Message as input parameter</param>
        public DataLayerException(string errorCode, string errorDescription)
        {
            // Same shape as BusinessLayerException; the handlers map both to 400 with this code
            // and description.
            this.ErrorCode = errorCode;
            this.ErrorDescription = errorDescription;
        }
    }
}
