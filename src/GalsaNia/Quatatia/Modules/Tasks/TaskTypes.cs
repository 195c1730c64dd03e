/*
 * Task type keys as string constants for building, animals, care, collecting, expansion, friends,
 * trading, trash and visitors. All values are lowercase; most join words without separators, while
 * COLLECT_PARK uses an underscore.
 */
using System;

namespace GalsaNia.Quatatia.Modules.Tasks
{
    //types have to match with mini quest type names
	public static class TaskTypes
	{
        public const String BUILD = "build";
        public const String BUILD_NEW = "buildnew";
        public const String BUILD_TYPE = "buildtype";
        public const String BUILD_CARD = "buildcard";
        public const String FINISH_TYPE = "finishtype";
        public const String BUILD_NEW_TYPE = "buildnewtype";
        public const String ANIMALS_IN_ENCLOSURE = "animalsinenclosure";
        /// <summary>
        /// Same text as AnimalActions.BRED.
        /// </summary>
        public const String BREED = "breed";
        public const String BREED_RACE = "breedrace";
        public const String CLEAN = "clean";
        public const String ENTERTAIN = "entertain";
        public const String FEED = "feed";
        public const String COLLECT = "collect";
        public const String COLLECT_PARK = "collect_park";
        /// <summary>
        /// Constant names do not always echo their values; for example EXPAND_ZOO is "expand" and
        /// PICKUP_TRASH is "trash", so compare against the value, not the name.
        /// </summary>
        public const String EXPAND_ZOO = "expand";
        public const String INVITE_FRIEND = "friendinvite";
        public const String COLLECT_FRIEND_STAR = "friendstar";
        public const String WATER = "water";
        public const String PLAY_IN_ROW = "playedinrow";
        /// <summary>
        /// Differs from AnimalActions.RELEASED, whose value is "released".
        /// </summary>
        public const String RELEASE = "release";
        public const String TRADE = "trade";
        public const String PICKUP_TRASH = "trash";
        public const String VISITORS_AT_ONCE = "visitorsonce";
        public const String VISITORS_TOTAL = "visitorstotal";
        public const String ACCEL_BUILDING = "accel";
        public const String EMPTY_TRASHCAN = "emptycans";
        /// <summary>
        /// A separate key from both "trash" and "emptycans".
        /// </summary>
        public const String EMPTY_OR_PICK_TRASH = "removetrash";
        public const String EXPAND_ENCLOSURE = "expandenclosures";
	}
}
