/*
 * Turns an SSO reply whose JSON body carries an error object into a typed exception, after logging
 * its code and message. A body without an error object returns without effect. For these codes the
 * mapping matches HTTPConnector.RequestSSO.
 */
using Dalnerix.SSO.Client.Communication.Responses;
using Dalnerix.SSO.Client.Exceptions.SSO;
using Common.Logging;
using Newtonsoft.Json;
using RestSharp;

namespace Dalnerix.SSO.Client.Communication
{
    /// <summary>
    /// Validating response content from SSO
    /// </summary>
    internal class SSOResponseValidator : ResponseValidatorBase
    {
        private readonly ILog _log;

        public SSOResponseValidator(ILog log)
        {
            _log = log;
        }

        /// <summary>
        /// Validating JSON response. Checks error responses
        /// </summary>
        /// <param name="response"></param>
        protected override void ValidateContent(IRestResponse response)
        {
            var errorResponse = JsonConvert.DeserializeObject<ErrorResponse>(response.Content);
            if (errorResponse.Error != null)
            {
                Error error = errorResponse.Error;
                _log.ErrorFormat("HTTP Error while executing query. [Exception = {0}, Error.Message = {1}, Error.Code = {2}]", (object)response.ErrorException, error.Message, error.Code);
                // Refusals of a location or an application both give
                // UnauthorizedOperationException. An unknown user and a wrong password both give
                // InvalidCredentialsException, so callers cannot tell which case of each pair
                // occurred.
                switch (errorResponse.Error.Code)
                {
                    case SSOResponseCodes.UnauthorizedLocation:
                        throw new UnauthorizedOperationException();
                    case SSOResponseCodes.UnauthorizedApp:
                        throw new UnauthorizedOperationException();
                    case SSOResponseCodes.UserNotFound:
                        throw new InvalidCredentialsException();
                    case SSOResponseCodes.InvalidPassword:
                        throw new InvalidCredentialsException();
                    case SSOResponseCodes.AccountTemporaryBlocked:
                        throw new AccountTemporaryBlockedException();
                    default:
                        // Only unknown codes keep the server's message and Error object in the
                        // exception.
                        throw new SSOUnexpectedErrorException(errorResponse.Error.Message, errorResponse.Error);
                }
            }
        }
    }
}
