/*
 * Account kinds: Default is 0 and Portal is 1, so an unset value reads as Default.
 */
namespace GalsaNia.Quatatia.Modules.Settings
{
    public enum AccountType
    {
        Default, Portal
    }
}
