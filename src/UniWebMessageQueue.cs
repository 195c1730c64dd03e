/*
 * Sends web messages as HTTP POST requests, one coroutine per message, and queues each finished
 * message, whether it succeeded or failed, for the caller to poll. Init must run before Send,
 * since it fetches the initializer used for timeouts and the message bus. It also subscribes to
 * application de-initialization, which stops pending requests and drops queued results. Callers
 * check HasNewMessages before Receive, because Receive dequeues directly.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using System.Text;
using UnityEngine;
using GalsaNia.Core.WebServices;
using GalsaNia.Core.Application;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;

public class UniWebMessageQueue : MonoBehaviour, IWebMessageQueue
{
	private Queue<WebMessage> messageQueue = new Queue<WebMessage>();

	public bool HasNewMessages()
	{
		return messageQueue.Count > 0;
	}
    private IInitializer _initializer;

    private IMessageBus _messageBus;

	public void Init()
	{
        _initializer = ServiceLocator.Instance.GetService<IInitializer>();
	    _messageBus = ServiceLocator.Instance.GetService<IMessageBus>();
        _messageBus.Subscribe<DeInitializeApplicationMessage>(OnDeInitialize);
	}

    private void OnDeInitialize(DeInitializeApplicationMessage message)
    {
        StopAllCoroutines();
        messageQueue.Clear();
    }

	public WebMessage Receive()
	{
		// Throws InvalidOperationException when the queue is empty.
		return messageQueue.Dequeue();
	}

	public void Reset() { }

	public void Send(WebMessage msg)
	{
	    StartCoroutine(SendRoutine(msg));
	}

    private IEnumerator SendRoutine(WebMessage msg)
    {
      
        string uri = msg.url;
        byte[] bytes = Encoding.UTF8.GetBytes(msg.postData);
        var r = new HTTP.Request("POST", uri, bytes);

        // Uses a 10 timeout once everything is initialized and 30 before that.
        r.timeout = _initializer.AllInitialized?10:30;
        r.maximumRedirects = 80;
        r.acceptGzip = true;

        if (msg.headers != null) {
            foreach (var k in msg.headers.Keys) r.headers.Set(k, msg.headers[k]);
        }

        yield return r.Send();
        if (r.exception != null) {
            // Any request exception is reported as RequestCanceled along with its message, and the
            // response is not read in that case.
            ProcessIncomingError(msg,r.exception.Message, WebExceptionStatus.RequestCanceled);

        } else {
            ProcessIncoming(msg,r.response.Text);
        }

    }


    private void ProcessIncoming(WebMessage msg, string result)
	{
        // Fills in and queues the same WebMessage object that was sent, so the caller gets the
        // result back on its own instance.
        msg.result = result;
        msg.status = WebExceptionStatus.Success;
		messageQueue.Enqueue(msg);
	}

    private void ProcessIncomingError(WebMessage msg,string error, WebExceptionStatus webExceptionStatus)
    {
        msg.error = error;
        msg.status = webExceptionStatus;
        messageQueue.Enqueue(msg);
    }

}
