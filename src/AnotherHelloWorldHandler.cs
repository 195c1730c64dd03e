/*
 * Answers GET requests with a JSON object holding one key-value pair and sets the JSON content
 * type header.
 */
using System;
using HTTP;

public class AnotherHelloWorldHandler : HTTP.Server.HttpRequestHandler
{
	public override void GET (HTTP.Request request)
	{
		var response = request.response;
		var h = new System.Collections.Hashtable();
		h["boo"] = "ya!";
		response.Text = JsonSerializer.Encode(h);
		response.headers.Set("Content-Type", "application/json");
	}
}
