using System.Collections.Generic;

namespace GalsaNia.Core.Game.Entities
{
    /// <summary>
    /// A category of entities named by a string (the game defines its own in a subclass). Every
    /// created type is remembered by name, so a name converts back to its type.
    /// </summary>
    public class GameEntityType
    {
        private static readonly Dictionary<string, GameEntityType> ByName = new Dictionary<string, GameEntityType>();

        protected GameEntityType(string type)
        {
            TypeString = type;
            ByName[type] = this;
        }

        public string TypeString { get; private set; }

        /// <summary>
        /// The type created with that name; a name never created gives a new type of that name.
        /// </summary>
        public static explicit operator GameEntityType(string type)
        {
            GameEntityType result;
            return ByName.TryGetValue(type, out result) ? result : new GameEntityType(type);
        }

        public override string ToString()
        {
            return TypeString;
        }
    }
}
