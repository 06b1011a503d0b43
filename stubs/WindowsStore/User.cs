/*
 * Stand-in for WinRT Windows.System.User, UserType, UserAuthenticationStatus and KnownUserProperties
 * (not served for net48), with the members TorlaVex.Account's MicrosoftStoreLogin calls. There is
 * one local, locally authenticated user: the account running the process, under its own name.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Windows.System
{
    public enum UserType
    {
        LocalUser,
    }

    public enum UserAuthenticationStatus
    {
        LocallyAuthenticated,
    }

    public static class KnownUserProperties
    {
        public static string DisplayName => "DisplayName";
        public static string FirstName => "FirstName";
        public static string LastName => "LastName";
    }

    public partial class User
    {
        private readonly Dictionary<string, object> properties = new Dictionary<string, object>();

        public UserType Type { get; private set; }

        public UserAuthenticationStatus AuthenticationStatus { get; private set; }

        /// <summary>The one local user: the account that runs this process.</summary>
        public static Task<IReadOnlyList<User>> FindAllAsync()
        {
            var user = new User { Type = UserType.LocalUser, AuthenticationStatus = UserAuthenticationStatus.LocallyAuthenticated };
            user.properties[KnownUserProperties.DisplayName] = Environment.UserName;
            user.properties[KnownUserProperties.FirstName] = Environment.UserName;
            user.properties[KnownUserProperties.LastName] = "";
            return Task.FromResult<IReadOnlyList<User>>(new[] { user });
        }

        public Task<object> GetPropertyAsync(string value)
        {
            properties.TryGetValue(value, out var result);
            return Task.FromResult(result);
        }
    }
}
