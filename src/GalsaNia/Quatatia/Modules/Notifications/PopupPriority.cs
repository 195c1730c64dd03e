/*
 * Popup priority levels with explicit numbers that run from 100 for errors down to 0 for email
 * reminders. The numbers are not contiguous: there are jumps from 18 to 80 and from 80 to 100.
 */
namespace GalsaNia.Quatatia.Modules.Notifications
{
    public enum PopupPriority
    {
        PRIORITY_ERROR = 100,
        PRIORITY_USER_INTERACTION = 80,
        PRIORITY_MODAL_TEXT = 18,
        PRIORITY_EXTERNAL = 17,
        PRIORITY_EXTERNAL_TEXT = 16,
        PRIORITY_INACTIVITY_GIFT = 15,
        PRIORITY_SEASON_EVENT = 14,
        PRIORITY_GUILD = 13,
        PRIORITY_FRIENDS = 12,
        PRIORITY_STAR_CARD = 11,
        PRIORITY_BREEDING = 10,
        PRIORITY_BREEDING_TASK = 9,
        /// <summary>
        /// No member has the value 7; PRIORITY_ACHIEVEMENTS at 8 is followed directly by
        /// PRIORITY_LEVELUP at 6.
        /// </summary>
        PRIORITY_ACHIEVEMENTS = 8,
        PRIORITY_LEVELUP = 6,
        PRIORITY_LEVELUP_CARDSELECT = 5,
        PRIORITY_TASKS = 4,
        PRIORITY_NEW_TASKS = 3,
        PRIORITY_EMPLOYEES = 2,
        PRIORITY_BUFFS = 1,
        PRIORITY_EMAIL_REMINDER = 0
    }
}
