/*
 * Empty request type and the game-constants response, a dictionary from each name to an object
 * array. GameContantEntry holds the first two elements of such an array as First and Second.
 */
#region using

using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using GalsaNia.Quatatia.ValueObjects;
using Newtonsoft.Json;

#endregion

namespace GalsaNia.Quatatia.WebServices.DataTransfer
{
    public class GetGameConstantsTableRequest
    {
    }

    public class GameContantEntry
    {
        /// <summary>
        /// Needs at least two arguments or it throws IndexOutOfRangeException; further ones are
        /// ignored, e.g. (5, "x", 7) gives First 5 and Second "x".
        /// </summary>
        public GameContantEntry(params object[] parameters)
        {
            First = parameters[0];
            Second = parameters[1];
        }
        public object First { get; set; }
        public object Second { get; set; }
    }
    /// <summary>
    /// List of <see cref="GameContantEntry"/>
    /// </summary>
    public class GetGameConstantsTableResponse : Dictionary<string, Object[]>
    {
    }
}
