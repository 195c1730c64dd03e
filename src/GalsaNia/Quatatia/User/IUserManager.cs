/*
 * Holds the logged-in User, logs in by device id or by username and password, and checks the game
 * version.
 */
namespace GalsaNia.Quatatia.User
{
    using System;

    public interface IUserManager
    {
        IUser User { get; }

        void Login(string deviceId = "");

        void ValidateLogin(string username, string password);

        void ValidateVersion(Version gameVersion);
    }
}
