/*
 * Forwards errors to ErrorLoggerService, letting at most three through LogError until
 * ResetErrorCount clears the counter; asset-loading failures are sent without counting against
 * that limit.
 */
using UnityEngine;

namespace GalsaNia.Quatatia.Helper {		
	public class ErrorLogger  
	{
		private readonly ErrorLoggerService _service;
		private int _loggedErrors;
		
		public ErrorLogger(ErrorLoggerService service)
        {
            _service = service;
			_loggedErrors = 0;
        }
	
		public void LogError(LogType type, string log, string stacktrace = "")
		{	
			// Once three errors have been sent, later calls are dropped silently until the count
			// is reset.
			if (_loggedErrors < 3) {
				_service.ThrowException(type, log, stacktrace);
				_loggedErrors++;
			}
		}
		
		public void ResetErrorCount()
		{
			_loggedErrors = 0;
		}
		
		public void LogAssetLoadingError(string resourceName) {
			_service.ThrowException(LogType.Log, "failed to load asset: ", resourceName);
		}
	}
}
