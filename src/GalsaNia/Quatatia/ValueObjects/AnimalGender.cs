/*
 * Fixed set of gender values, each a single shared instance kept in a static table keyed by its
 * text. Strings convert implicitly to these instances, and text not in the table throws.
 */
using System.Collections.Generic;

namespace GalsaNia.Quatatia.ValueObjects
{
    public class AnimalGender
    {
        private static Dictionary<string, AnimalGender> _types;

        public string TypeString { get; private set; }

        private AnimalGender(string type)
        {
            TypeString = type;
        }

        static AnimalGender()
        {
            // The table must exist before the Add calls, which insert into it; adding an existing
            // key would throw ArgumentException.
            _types = new Dictionary<string, AnimalGender>();

            MALE = Add("male");
            FEMALE = Add("female");
        }

        protected static AnimalGender Add(string type)
        {
            var result = new AnimalGender(type);

            _types.Add(type, result);
            return result;
        }

        public static AnimalGender MALE { get; private set; }

        public static AnimalGender FEMALE { get; private set; }
        
        /// <summary>
        /// Equality is by text, and GetHashCode hashes the same text, so the two stay consistent.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is AnimalGender)
            {
                var animalGender = (AnimalGender)obj;
                if (animalGender.TypeString != null && animalGender.TypeString.Equals(TypeString))
                    return true;
            }
            return false;
        }

        public override int GetHashCode()
        {
            return TypeString.GetHashCode();
        }

        /// <summary>
        /// The baby flag wins over gender. Genders are compared by reference, which works because
        /// every instance comes from the shared table; a null gender yields an empty icon name.
        /// </summary>
        public static string GetIcon(AnimalGender gender, bool baby)
        {
            if (baby)
            {
                return "pacifier_n";
            }
            if (gender == MALE)
            {
                return "male_n";
            }
            if (gender == FEMALE)
            {
                return "female_n";
            }
            return string.Empty;
        }

        /// <summary>
        /// The lookup is exact, so "Male" with a capital letter throws InvalidCastException, and a
        /// null string makes the dictionary throw ArgumentNullException.
        /// </summary>
        public static implicit operator AnimalGender(string s)
        {
            if (_types.ContainsKey(s))
                return _types[s];

            throw new System.InvalidCastException("Cannot cast " + s + " to AnimalGender: no type found for " + s);
        }
    }
}
