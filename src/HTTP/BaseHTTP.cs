/*
 * Declares an empty public class in the HTTP namespace with no members.
 */
namespace HTTP
{
	public class BaseHTTP
	{
	}
}
