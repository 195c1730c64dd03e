/*
 * Static shortcut that resolves ILocalization from the ServiceLocator on every call and forwards
 * the lookup, so it only works once that service is registered.
 */
using UnityEngine;
using System.Collections.Generic;
using GalsaNia.Core.Service;

namespace GalsaNia.Quatatia.Services
{
	public static class Loca
	{
		public static string Get(string key)
		{
			return ServiceLocator.Instance.GetService<ILocalization>().GetString(key);
		}
		public static string Get(string key, params string[] tokens)
		{
			return ServiceLocator.Instance.GetService<ILocalization>().GetString(key, tokens);
		}
		public static string Get(string key, Dictionary<string, string> tokens)
		{
			return ServiceLocator.Instance.GetService<ILocalization>().GetString(key, tokens);
		}
	}
}
