/*
 * Localization service that gets strings by key, with token dictionaries or parameter strings,
 * checks keys and loads localization data. It can also assign a string into an object's member
 * given by an expression.
 */
using GalsaNia.Core.Application;
using System.Collections.Generic;
using System.Linq.Expressions;
using System;

namespace GalsaNia.Quatatia.Services
{
    public interface ILocalization : IInitializable 
    {
		string GetString(string key);

		string GetString(string key, Dictionary<string, string> tokens);

		string GetString(string key, params string[] parameterTuples);

		/// <summary>
		/// outExpr selects the string member of outObj to fill, and tokens defaults to null.
		/// </summary>
		void GetStringLazyInit<T>(T outObj, Expression<Func<T, string>> outExpr, string key, Dictionary<string, string> tokens = null);

        bool HasKey(string key);

        void LoadLoca();
    }
}
