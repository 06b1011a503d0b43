/*
 * Contract every sign-in type implements: interactive login, login by stored id, logout and device
 * id.
 */
using TorlaVex.Account.Model;

namespace TorlaVex.Account.Interface
{
    internal interface ILoginout
    {
        bool IsDebug { get; set; }
        AccountInfo Login();

        AccountInfo LoginById(string Id);

        void Logout();

        string GetDeviceId();
    }
}
