using System;
using TorlaVex.Common.Enums;

namespace TorlaVex.Common.Args
{
    /// <summary>
    /// Raised with the new state whenever the login state changes.
    /// </summary>
    public class LoginStatusArgs : EventArgs
    {
        public LoginStatus LoginStatus { get; }

        public LoginStatusArgs(LoginStatus loginStatus)
        {
            LoginStatus = loginStatus;
        }
    }
}
