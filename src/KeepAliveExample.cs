/*
 * Unity behaviour that sends three GET requests to Url one second apart, logging each response
 * status or the exception; a Restart button begins another run.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using HTTP;

public class KeepAliveExample : MonoBehaviour {

	// The address requested.
	public string Url = "http://google.com/";

	// Use this for initialization
	void Start () {
		StartCoroutine(TestKeepAlive());
	}

	void OnGUI() {
		if (GUILayout.Button("Restart"))
		{
			// Calling Start again launches a new coroutine without stopping a running one, so runs
			// can overlap.
			Start();
		}
	}

	IEnumerator TestKeepAlive() {
		for (int i = 0; i < 3; ++i) {
			Request r = new Request("GET", Url);
			yield return r.Send();

			if (r.exception == null)
				Debug.Log(r.response.status);
			else
				Debug.LogError(r.exception);

			yield return new WaitForSeconds(1f);
		}
	}
}
