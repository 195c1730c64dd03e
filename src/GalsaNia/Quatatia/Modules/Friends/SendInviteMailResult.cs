/*
 * Result holding an email address and a state string.
 */
namespace GalsaNia.Quatatia.Modules.Friends
{
    public class SendInviteMailResult
    {
        public string email;
        public string state;
    }
}
