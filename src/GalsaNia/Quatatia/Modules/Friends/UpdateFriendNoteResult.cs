/*
 * Result holding a friend record id and its new note.
 */
namespace GalsaNia.Quatatia.Modules.Friends
{
    public class UpdateFriendNoteResult
    {
        public int id;
        public string note;
    }
}
