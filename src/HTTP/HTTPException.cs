using System;

namespace HTTP
{
	/// <summary>
	/// An exception to indicate when http request failed or got a
	/// 'not 200' status code response.
	/// </summary>
	public class HTTPException : Exception
	{
		public HTTPException (string message) : base(message)
		{
		}
	}

}
