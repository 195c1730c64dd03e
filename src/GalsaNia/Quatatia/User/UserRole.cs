namespace GalsaNia.Quatatia.User
{
    /// <summary>
    /// Role of the account; Admin gets debug access.
    /// </summary>
    public enum UserRole
    {
        User,
        Admin
    }
}
