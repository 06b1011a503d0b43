/*
 * Signs in with the Windows account and the app's Store license rather than a server account.
 * Login blocks while a background task finds the locally signed-in user, forms a display name and
 * sets VIP status from the add-on licenses; LoginById simply repeats Login. GetDeviceId reads the
 * machine's hardware UUID through WMI. No state persists between calls apart from the last user
 * and store context.
 */
using TorlaVex.Account.Interface;
using TorlaVex.Account.Model;
using TorlaVex.Common.Enums;
using System;
using System.Linq;
using System.Management;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Interop;
using Windows.Services.Store;
using Windows.System;

namespace TorlaVex.Account.Login
{
    internal class MicrosoftStoreLogin : ILoginout
    {
        public bool IsDebug { get; set; }

        User MicrosoftUser
        {
            get; set;
        }

        StoreContext MicrosoftStoreContext { get; set; }

        public AccountInfo Login()
        {
            AccountInfo currentAccount = new AccountInfo();
            // Running the asynchronous body through Task.Run keeps its continuations off the
            // caller's synchronization context. That way, Wait() on a UI thread does not deadlock
            // waiting for itself.
            Task.Run(async () =>
            {
                var users = (await User.FindAllAsync()).ToArray();
                var user = users
                      .Where(p => p.AuthenticationStatus == UserAuthenticationStatus.LocallyAuthenticated &&
                                  p.Type == UserType.LocalUser
                            ).FirstOrDefault();

                // With no locally authenticated local user, the body returns early, and Login
                // hands back an AccountInfo with only default values.
                MicrosoftUser = user;
                if (user == null)
                    return;

                var displayName = (string)await user.GetPropertyAsync(KnownUserProperties.DisplayName);

                MicrosoftStoreContext = StoreContext.GetForUser(MicrosoftUser);

                StoreAppLicense appLicense = await MicrosoftStoreContext.GetAppLicenseAsync();

                if (user != null)
                {
                    if (!string.IsNullOrWhiteSpace(displayName))
                        currentAccount.UserName = displayName;
                    else
                    {
                        // Used when DisplayName is blank. For a user interface culture of "zh" the
                        // last name comes first with no space, so "A" and "B" become "BA"; in
                        // other cultures they become "A B".
                        var format = "{0} {1}";
                        string firstName = (string)await user.GetPropertyAsync(KnownUserProperties.FirstName);
                        string lastName = (string)await user.GetPropertyAsync(KnownUserProperties.LastName);
                        if (System.Globalization.CultureInfo.CurrentUICulture.TwoLetterISOLanguageName == "zh")
                            format = "{1}{0}";
                        currentAccount.UserName = string.Format(format, firstName, lastName);
                    }
                    currentAccount.LoginType = AccountCategory.Microsoft;
                    // Add-ons with a null value are dropped, and the rest are sorted so that the
                    // latest expiration comes first. The sequence itself is never null; an empty
                    // one sets IsVip to false.
                    var vips = appLicense.AddOnLicenses.ToArray().Where(v => v.Value != null).OrderByDescending(x => x.Value.ExpirationDate.DateTime);
                    if (vips != null)
                    {
                        if (vips.Count() > 0)
                        {
                            // The latest expiry must be at or after midnight that starts tomorrow.
                            // An add-on expiring later today therefore does not grant VIP, and
                            // IsVip keeps its default value.
                            if (vips.First().Value.ExpirationDate.DateTime >= DateTime.Now.Date.AddDays(1))
                            {
                                currentAccount.IsVip = true;
                                currentAccount.VipExpired = vips.First().Value.ExpirationDate.DateTime;
                            }
                        }
                        else
                        {
                            currentAccount.IsVip = false;
                        }
                    }
                }
            }).Wait();
            return currentAccount;
        }

        /// <summary>
        /// The Id is ignored; the current Windows user always decides the account.
        /// </summary>
        public AccountInfo LoginById(string Id)
        {
           return this.Login();
        }

        public void Logout()
        {
        }

        /// <summary>
        /// Returns the UUID of the first Win32_ComputerSystemProduct instance. An empty result or
        /// any WMI exception gives an empty string.
        /// </summary>
        public string GetDeviceId()
        {
            try
            {
                // 创建WMI查询
                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT * FROM Win32_ComputerSystemProduct"))
                using (ManagementObjectCollection objects = searcher.Get())
                {
                    // 遍历查询结果
                    foreach (ManagementObject obj in objects)
                    {
                        using (obj)
                        {
                            return $"{obj["UUID"]}";
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                return string.Empty;
            }
            return string.Empty;
        }
        /// <summary>
        /// Declares the Windows COM interface with this IID. A Windows Runtime object can use it to
        /// receive an owner window handle through Initialize.
        /// </summary>
        [ComImport]
        [Guid("3E68D4BD-7135-4D10-8018-9FB6D9F33FA1")]
        [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        public interface IInitializeWithWindow
        {
            void Initialize(IntPtr hwnd);
        }

    }
}
