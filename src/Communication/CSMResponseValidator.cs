/*
 * Turns a CSM reply whose JSON body carries an error object into a typed exception, after logging
 * the error. A body without an error object returns without effect, so the reply is treated as
 * valid.
 */
using System;
using Dalnerix.SSO.Client.Communication.Responses;
using Dalnerix.SSO.Client.Exceptions;
using Dalnerix.SSO.Client.Exceptions.CSM;
using Common.Logging;
using Newtonsoft.Json;
using RestSharp;

namespace Dalnerix.SSO.Client.Communication
{
    /// <summary>
    /// Validating response content from CSM
    /// </summary>
    internal class CSMResponseValidator : ResponseValidatorBase
    {
        private readonly ILog _log;

        public CSMResponseValidator(ILog log)
        {
            _log = log;
        }

        /// <summary>
        /// Validating JSON response. Checks error responses
        /// </summary>
        /// <param name="response"></param>
        protected override void ValidateContent(IRestResponse response)
        {
            // Only the error object of the body is read here; any other fields are ignored.
            ErrorResponse errorResponse = JsonConvert.DeserializeObject<ErrorResponse>(response.Content);
            if (errorResponse.Error != null)
            {
                Error error = errorResponse.Error;
                // The code and message are logged before the throw, so they are recorded even if a
                // caller swallows the exception.
                _log.ErrorFormat("HTTP Error while executing query. [Exception = {0}, Error.Message = {1}, Error.Code = {2}]", (object)response.ErrorException, error.Message, error.Code);
                // Code 3 gives UserNotFoundException, 15 gives SessionExpiredException and 40
                // gives InvalidAvatarException. Code 500, or any other code, gives
                // CSMUnexpectedErrorException. SessionExpiredException is the only one built
                // without the Error object.
                switch (error.Code)
                {
                    case CSMResponseCodes.UserNotFound:
                        throw new UserNotFoundException(errorResponse.Error.Message, errorResponse.Error);
                    case CSMResponseCodes.SessionExpired:
                        throw new SessionExpiredException(errorResponse.Error.Message);
                    case CSMResponseCodes.InvalidFormat:
                        throw new InvalidAvatarException(errorResponse.Error.Message, errorResponse.Error);
                    case CSMResponseCodes.UnexpectedError:
                        throw new CSMUnexpectedErrorException(errorResponse.Error.Message, errorResponse.Error);
                    // Unknown codes are handled the same way as code 500.
                    default:
                        throw new CSMUnexpectedErrorException(errorResponse.Error.Message, errorResponse.Error);
                }
            }
        }
    }

}
