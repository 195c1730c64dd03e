/*
 * Maps each mood to its smiley sprite name, and any other value gives an empty string.
 */
namespace GalsaNia.Quatatia.Modules.Moods {
	public static class Smileys {
		public static string GetSmiley(Happyness happyness) {
			switch (happyness) {
			case Happyness.VERY_HAPPY : 
				return "smiley01_farbig";
			case Happyness.HAPPY : 
				return "smiley02_farbig";
			case Happyness.NEUTRAL : 
				return "smiley03_farbig";
			case Happyness.SAD :
				return "smiley04_farbig";
					default : 
				return string.Empty;
			}
		}
	}
}
