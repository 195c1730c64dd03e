/*
 * Gives a key and tokens for translation and receives the translated string.
 */
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Services
{
    public interface ITranslationPropertyReference
    {
		string getKey();

		Dictionary<string, string> getTokens();

		void translateProperty(string translation);
    }
}
