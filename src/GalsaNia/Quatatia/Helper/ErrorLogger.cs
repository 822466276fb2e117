/*
 * Sends log entries to the server as a "throwException" call on the "Util" service. ErrorLogger
 * sits on top of ErrorLoggerService and limits how many ordinary errors are sent.
 */
using GalsaNia.Core.WebServices;
using GalsaNia.Quatatia.WebServices;
using UnityEngine;

namespace GalsaNia.Quatatia.Helper 
{
    public class ErrorLoggerService : BaseService
    {
        private readonly UpJsonCall<object> throwException;

        public ErrorLoggerService(IRemoteServices remoting)
            : base(remoting, "Util")
        {
		    throwException = new UpJsonCall<object>(this, "throwException");
        }
        
        /// <summary>
        /// Each call queues a message on the remote services instead of sending it directly.
        /// </summary>
        public void ThrowException(LogType type, string log)
        {
            WebMessage message = RemoteServices.CreateMessage();
            throwException.PrepareMessage(message, type, log);
            RemoteServices.QueueMessage(throwException, message);
        }
    }

    /// <summary>
    /// Logs errors to remote server.
    /// Logging attemps are limited to 3 per app start or controlled 
    /// by calling ResetErrorCount().
    /// </summary>
    public class ErrorLogger
    {
        private readonly ErrorLoggerService _service;

        private int _loggedErrors;

        public ErrorLogger(ErrorLoggerService service)
        {
            _service = service;
            _loggedErrors = 0;
        }

        public void LogError(LogType type, string log)
        {            
            // Checked before sending, so calls beyond the third since start or since the last
            // reset are dropped silently.
            if (_loggedErrors >= 3)
                return;

            _service.ThrowException(type, log);
            _loggedErrors++;
        }

        public void ResetErrorCount()
        {
            _loggedErrors = 0;
        }

        /// <summary>
        /// Bypasses the LogError cap and does not count toward it.
        /// </summary>
        public void LogAssetLoadingError(string resourceName)
        {
            _service.ThrowException(LogType.Log, $"failed to load asset: {resourceName}");
        }
    }
}
