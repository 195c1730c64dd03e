/*
 * Result holding a list of friend suggestions.
 */
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Modules.Friends
{
    public class GetFriendSuggestionsResult
    {
        public List<VOFriendSuggestion> data;
    }
}
