/*
 * Result of accepting an invite: success flag and validation state reason.
 */
namespace GalsaNia.Quatatia.Modules.Friends
{
    public class AcceptInviteResult
    {
        public bool Success { get; set; }

        public ValidateInviteState Reason { get; set; }
    }
}
