/*
 * Answers GET requests with status 200, message OK and a plain 'Hello, World!' body.
 */
using HTTP;

public class HelloWorldHandler : HTTP.Server.HttpRequestHandler
{
	public override void GET (Request request)
	{
		Response response = request.response;
		response.status = 200;
		response.message = "OK";
		response.Text = "Hello, World!";
	}
}
