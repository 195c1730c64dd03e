/*
 * Stores header fields as a name mapped to a list of values, matches names without regard to case,
 * and writes each value out as a 'Name: value' line. Add, Get, Contains and Set all go through
 * GetAll, which creates and stores an empty list for an unknown name, so even reading a missing
 * header adds a key.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;

namespace HTTP
{
	public class Headers
	{
		private Dictionary<string, List<string>> headers = new Dictionary<string, List<string>>();

		public Headers ()
		{
		}

		/// <summary>
		/// CR LF line terminator written after each header line.
		/// </summary>
		private static byte[] EOL = new byte[] { 0x0d, 0x0a };

		public void Add (string name, string value)
		{
			var l = GetAll (name);
			l.Add (value);
		}

		public string Get (string name)
		{
			List<string> l = GetAll (name);
			if (l.Count == 0)
				return string.Empty;
			return l [0];
		}

		public bool Contains (string name)
		{
			List<string> l = GetAll (name);
			if (l.Count == 0)
				return false;
			return true;
		}

		public List<string> GetAll (string name)
		{
			foreach (string k in headers.Keys) {
				// Linear scan comparing lower-cased names, so 'content-type' finds a key stored as
				// 'Content-Type'.
				if (name.ToLower () == k.ToLower ()) {
					return headers [k];
				}
			}
			List<string> l = new List<string> ();
			// Stored under the casing first given; later lookups in other casing reach this same
			// entry.
			headers.Add (name, l);
			return l;
		}

		public void Set (string name, string value)
		{
			List<string> l = GetAll (name);
			l.Clear ();
			l.Add (value);
		}

		public void Pop (string name)
		{
			// Unlike GetAll, this removal matches the name exactly, case included.
			if (headers.ContainsKey (name)) {
				headers.Remove (name);
			}
		}

		public void Write (BinaryWriter stream)
		{
			foreach (string k in this.headers.Keys) {
				foreach (string v in this.headers [k]) {
					// Each value becomes its own line, and a key whose list is empty writes
					// nothing.
					stream.Write (System.Text.Encoding.UTF8.GetBytes (k + ": " + v));
					stream.Write (EOL);
				}
			}
		}

		public List<string> Keys {
			get { return headers.Keys.ToList (); }
		}

		public void Clear ()
		{
			headers.Clear ();
		}
	}
}
