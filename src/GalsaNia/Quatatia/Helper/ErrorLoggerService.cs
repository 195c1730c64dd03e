/*
 * Builds a remote error report with the device model, OS, client version, editor flag and the
 * debug panel's last request and response, and queues it as a throwException call on the Util
 * service.
 */
using System;
using System.Collections.Generic;
using GalsaNia.Core.WebServices;
using GalsaNia.Quatatia.WebServices;
using UnityEngine;

namespace GalsaNia.Quatatia.Helper {
    public class ErrorLoggerService : BaseService
    {
        private readonly UpJsonCall<object> throwException;

        public ErrorLoggerService(IRemoteServices remoting) : base(remoting, "Util")
        {
            throwException = new UpJsonCall<object>(this, "throwException");
        }

        public void ThrowException(LogType type, string error, string stacktrace)
        {
			// The outer catch swallows any failure while building or queueing the report, so it
			// never reaches the caller.
			try {
	            WebMessage message = RemoteServices.CreateMessage();
	            var data = new Dictionary<string, string>();
	            data.Add("FullMessage", stacktrace);
	            data.Add("Message", error);
	            data.Add("DeviceType", SystemInfo.deviceModel);
	            data.Add("OSVersion", SystemInfo.operatingSystem);
	            data.Add("ClientVersion", Bootstrap.GameVersion.ToString());
	            data.Add("IsEditor", Application.isEditor ? "1" : "0");
				// Each debug-panel lookup has its own catch, so a failure there only drops that
				// one field instead of the whole report.
				try {
					data.Add("LastRequest", DebugPanel.Instance.GetLastRequest().Request);
				} catch(Exception) {}
				try {
					data.Add("LastResponse", DebugPanel.Instance.LastResponse);
				} catch(Exception) {}
				
	            throwException.PrepareMessage(message, type, data);
	            RemoteServices.QueueMessage(throwException, message);
			} catch(Exception) {}
        }
    }
}
