using System;
using Dalnerix.SSO.Client.Exceptions;
using Common.Logging;

namespace Dalnerix.SSO.Client.Utils
{
    internal class ExceptionRecorder<GeneralClientExType, UnexpectedClientExType>
        where GeneralClientExType : ClientException
        where UnexpectedClientExType : ClientException, new()
    {
        private readonly ILog _clientLog;

        public int ErrorCode { get; private set; }
        public string ErrorMessage { get; private set; }

        public ExceptionRecorder(ILog clientLog)
        {
            _clientLog = clientLog;
        }

        /// <summary>
        /// The Action form forwards to the Func form and discards the result, so both record
        /// failures the same way.
        /// </summary>
        public void ByPassExceptions(Action a)
        {
            ByPassExceptions(() => { a(); return default(object); });
        }

        /// <summary>
        /// Runs the function and returns its result. A client exception is recorded and rethrown as
        /// it is; any other exception is replaced by a new UnexpectedClientExType, which is
        /// recorded and thrown.
        /// </summary>
        public T ByPassExceptions<T>(Func<T> f)
        {
            try
            {
                return f();
            }
            catch (ClientException e)
            {
                _clientLog.Error(e);
                Record(e);
                throw;
            }
            catch (Exception e)
            {
                _clientLog.Error(e);
                UnexpectedClientExType unexpected = new UnexpectedClientExType();
                Record(unexpected);
                throw unexpected;
            }
        }

        private void Record(ClientException e)
        {
            ErrorCode = e.ErrorCode;
            ErrorMessage = e.Message;
        }
    }
}
