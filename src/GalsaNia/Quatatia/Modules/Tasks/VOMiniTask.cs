/*
 * Holds a mini task's fields and turns its Image key into sprite names. Image can be set from
 * outside but read only inside this class, by the two sprite methods. GetSmallSpriteName maps
 * seven keys to fixed names and builds the rest. GetBigSpriteName remaps three keys and returns
 * any other key as it is.
 */
using Newtonsoft.Json;

namespace GalsaNia.Quatatia.Modules.Tasks
{
	public class VOMiniTask : IMiniTask
	{
		public int Id { get; set; }
		public string Task { get; set; }
		public string Category { get; set; }
		public int Xp { get; set; }
		public int Importance { get; set; }
		public string Condition { get; set; }
		public string Name { get; set; }
		public string Image { private get; set; }

		public VOMiniTask()
		{
		}

		public string GetSmallSpriteName()
		{
			if (Image == "care")
			{
				return "säubern_n";
			}
			if (Image == "entertain")
			{
				return "spielen_n";
			}
			if (Image == "teddy")
			{
				return "icon_souvenir_n";
			}
			if (Image == "collectMoney")
			{
				return "collect";
			}
			if (Image == "feed")
			{
				return "füttern_n";
			}
			if (Image == "food")
			{
				return "icon_shop_n";
			}
			if (Image == "animal")
			{
				return "icon_animals";
			}

			// Example: Image "star" gives "icon_star_n"; a null Image gives "icon__n".
			return "icon_" + Image + "_n";
		}

		public string GetBigSpriteName()
		{
			if (Image == "animal")
			{
				return "species";
			}

			if (Image == "teddy")
			{
				return "souvenier";
			}

			if (Image == "friends")
			{
				return "icon_hands";
			}

			// Any key not remapped above is used as the sprite name unchanged; for example, "care"
			// stays "care" here.
			return Image;
		}
	}
}
