    /// <summary>
    /// A fixed set of reasons why an entity cannot be placed, each carrying a display key. The
    /// constructor is private, so the only instances are the twelve created in the static
    /// constructor. Reasons can therefore be compared by reference, as with the NoEnclosure or
    /// PlaceOccupied values returned by the placement modules. The static constructor runs before
    /// any of these properties is first read, so none of them is null when accessed. ToString joins
    /// the class name and the key, giving "NotPlacableReason: " followed by the display key.
    /// </summary>
    public class NotPlacableReason
    {
        public string Display { get; private set; }
        private NotPlacableReason(string display)
        {
            this.Display = display;
        }

        static NotPlacableReason()
        {
            NotAnAnimal = new NotPlacableReason("not_placable_reason_scrollingmessage_not_an_animal");
            NotEnoughPlace = new NotPlacableReason("not_placable_reason_scrollingmessage_not_enough_room");
            WrongSpecies = new NotPlacableReason("not_placable_reason_scrollingmessage_wrong_species");
            PlaceOccupied = new NotPlacableReason("not_placable_reason_scrollingmessage_place_occupied");
            TooManyRoomMates = new NotPlacableReason("not_placable_reason_scrollingmessage_too_many_animals");
            NoEnclosure = new NotPlacableReason("not_placable_reason_scrollingmessage_no_enclosure");
            PlacedOnFence = new NotPlacableReason("not_placable_reason_scrollingmessage_placed_on_enclosure_border");
            WrongEnclosureType = new NotPlacableReason("not_placable_reason_scrollingmessage_wrong_enclosuretype");
            AlreadyPlaced = new NotPlacableReason("not_placable_reason_scrollingmessage_already_placed");
            EnclosureObjectFromOtherEnclosure = new NotPlacableReason("not_placable_reason_scrollingmessage_enclosure_object_from_other_enclosure");
            NeededForBreeding = new NotPlacableReason("not_placable_reason_scrollingmessage_animal_breeding");
            NoMatchingEnclosure = new NotPlacableReason("not_placable_reason_scrollingmessage_no_matching_enclosure");
        }

        public static NotPlacableReason NoMatchingEnclosure { get; private set; }

        public override string ToString()
        {
            return this.GetType().Name + ": " + this.Display;
        }

        public static NotPlacableReason NotAnAnimal { get; private set; }

        public static NotPlacableReason NotEnoughPlace { get; private set; }

        public static NotPlacableReason WrongSpecies { get; private set; }

        public static NotPlacableReason PlaceOccupied { get; private set; }

        public static NotPlacableReason TooManyRoomMates { get; private set; }

        public static NotPlacableReason NoEnclosure { get; private set; }

        public static NotPlacableReason PlacedOnFence { get; private set; }

        public static NotPlacableReason WrongEnclosureType { get; private set; }

        public static NotPlacableReason AlreadyPlaced { get; private set; }

        public static NotPlacableReason EnclosureObjectFromOtherEnclosure { get; private set; }

        public static NotPlacableReason NeededForBreeding { get; private set; }
    }
