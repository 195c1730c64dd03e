/*
 * Immutable pair of a card and a username, set only in the constructor.
 */
using GalsaNia.Quatatia.Modules.Cards;

namespace GalsaNia.Quatatia.Modules.Friends
{
    public class FriendGift
    {
        public FriendGift(ICard card, string username)
        {
            Card = card;
            Username = username;
        }

        public ICard Card { get; private set; }

        public string Username { get; private set; }
    }
}
