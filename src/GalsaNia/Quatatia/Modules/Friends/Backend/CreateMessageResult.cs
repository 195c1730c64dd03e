/*
 * Result codes for creating a friend message; values start at 1, so a default value of 0 matches
 * none of them.
 */
namespace GalsaNia.Quatatia.Modules.Friends.Backend
{
    public enum CreateMessageResult
    {
        SUCCESS = 1,
        ERROR_UNKNOWN_RECIPIENT = 2,
        ERROR_DEACTIVATED = 3,
        ERROR_BLOCKED = 4,
        ERROR_CONNECTION_FAULT = 5,
        ERROR_SPAM = 6,
        ERROR_DOUBLE = 7,
        ERROR_IGNORE = 8,
    }
}
