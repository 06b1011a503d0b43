/*
 * Backs the account dialog by mirroring the shared UserAccountHelper.DefaultAccount: its login
 * status, VIP flag and display details. The constructor copies the current state and subscribes to
 * CurrentLoginStatusChanged, whose handler recopies that state on the UI thread. Close, and Logout
 * while logged in, remove that subscription before closing. Visibility flags are computed from
 * UserLoginStatus and CurrentPlatfrom, and the status setter raises change notices for the flags
 * that depend on status.
 */
using EasyPay.Enums;
using EasyPay.Model;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using HandyControl.Controls;
using HandyControl.Tools.Extension;
using System;
using System.Runtime.CompilerServices;
using System.Windows;
using static HandyControl.Tools.Extension.DialogExtension;

namespace EasyPay.ViewModel
{
    public class UserInfoViewModel : ViewModelBase, IDialogResultable<bool>
    {
        private string firstLaunchTime;
        /// <summary>
        /// 第一次闪装启动时间
        /// </summary>
        public string FirstLaunchTime
        {
            get
            {
                return firstLaunchTime;
            }
            set
            {
                firstLaunchTime = value;
            }
        }

        private bool isVIP;

        /// <summary>
        /// 是否是VIP
        /// </summary>
        public bool IsVIP
        {
            get
            {
                return isVIP;
            }

            set
            {
                // Also raises BuyVipButtonContent, because the button text is derived from this
                // flag.
                Set(ref isVIP, value);
                RaisePropertyChanged("BuyVipButtonContent");
            }
        }

        private Platform currentPlatfrom;
        public Platform CurrentPlatfrom
        {
            get
            {
                return currentPlatfrom;
            }

            set
            {
                // Raises no change notification, so flags that read the platform update only when
                // they are read again or when the UserLoginStatus setter raises them.
                currentPlatfrom = value;
            }
        }

        private LoginStatus loginStatus;
        public LoginStatus UserLoginStatus
        {
            get
            {
                return loginStatus;
            }
            set
            {
                // IsShowExitButton and IsShowDestroyAccountButton are not raised here because they
                // do not depend on the status.
                Set(ref loginStatus, value);
                RaisePropertyChanged("IsShowCircleProgress");
                RaisePropertyChanged("IsShowWeChatAndAliLoginPopup");
                RaisePropertyChanged("IsShowReloadButton");
                RaisePropertyChanged("IsShowUserInfo");
            }
        }

        public bool IsShowCircleProgress
        {
            get
            {
                return UserLoginStatus == LoginStatus.Loading;
            }
        }
        public bool IsShowWeChatAndAliLoginPopup
        {
            get
            {
                // On failure, Win32 shows the two login choices while UWP shows a reload button
                // instead; no other platform shows either.
                return UserLoginStatus == LoginStatus.Fail && CurrentPlatfrom == Platform.win32;
            }
        }
        public bool IsShowReloadButton
        {
            get
            {
                return UserLoginStatus == LoginStatus.Fail && CurrentPlatfrom == Platform.uwp;
            }
        }
        public bool IsShowExitButton
        {
            get
            {
                return CurrentPlatfrom == Platform.win32;
            }
        }
        public bool IsShowDestroyAccountButton
        {
            get
            {
                return CurrentPlatfrom == Platform.win32 && !UserAccountHelper.IsEvritraLYMode;
            }
        }

        public bool IsShowUserInfo
        {
            get
            {
                return UserLoginStatus == LoginStatus.Suc;
            }
        }

        public UserInfoViewModel()
        {
            GetUserAccountMessage();
            // The event belongs to the shared account object, which keeps this instance reachable
            // and updating until the handler is removed in Logout or Close.
            UserAccountHelper.DefaultAccount.CurrentLoginStatusChanged += DefaultAccount_CurrentLoginStatusChanged;
            BuyVipCommand = new RelayCommand(OnBuyVipComand);
            LogoutCommand = new RelayCommand(Logout);
            CloseCommand = new RelayCommand(Close);
            AccountCancellationCommand = new RelayCommand(AccountCancellation);
            CurrentPlatfrom = UserAccountHelper.DefaultAccount.CurrentPlatform;
        }
        public string BuyVipButtonContent
        {
            get
            {
                if (IsVIP == false)
                {
                    return "升级";
                }
                return "续费";
            }
        }
        public RelayCommand LogoutCommand { get; set; }
        public RelayCommand AccountCancellationCommand { get; set; }
        public RelayCommand BuyVipCommand { get; set; }

        private UserInfo userInfo;
        public UserInfo UserInfo
        {
            get
            {
                return this.userInfo;
            }
            set
            {
                Set(ref userInfo, value);
            }
        }
        public void GetUserAccountMessage()
        {
            // Invoke runs the update on the UI thread and blocks until it finishes, so the status
            // handler can be raised from any thread.
            Application.Current.Dispatcher.Invoke(() =>
            {
                UserLoginStatus = UserAccountHelper.DefaultAccount.CurrentLoginStatus;
                // When User is null, IsVIP keeps its previous value rather than being cleared.
                if (UserAccountHelper.DefaultAccount.User != null)
                {
                    // Example: status Fail with a VIP user gives false; only Suc passes the user's
                    // own flag through.
                    IsVIP = UserAccountHelper.DefaultAccount.CurrentLoginStatus == LoginStatus.Suc && UserAccountHelper.DefaultAccount.User.IsVIP;
                }
                // On any other status the previous UserInfo object stays in place.
                if (UserLoginStatus == LoginStatus.Suc)
                {
                    // The name falls back to UserName when ShowName is null, empty or whitespace.
                    UserInfo = new UserInfo()
                    {

                        Name = string.IsNullOrWhiteSpace(UserAccountHelper.DefaultAccount.User.ShowName) ? UserAccountHelper.DefaultAccount.User.UserName : UserAccountHelper.DefaultAccount.User.ShowName,
                        IsVIP = UserAccountHelper.DefaultAccount.User.IsVIP,
                        ExpireDate = UserAccountHelper.DefaultAccount.User.ExpiredDate,
                    };
                }
            });
        }
        private void DefaultAccount_CurrentLoginStatusChanged(LoginStatus loginStatus)
        {
            GetUserAccountMessage();
        }

        public RelayCommand CloseCommand { get; set; }
        public bool Result { get; set; }
        public Action CloseAction { get; set; }

        private void Logout()
        {
            // Reset runs on every call, but the logout, unsubscribe and close steps happen only
            // while logged in.
            this.UserInfo?.Reset();
            if (UserLoginStatus == LoginStatus.Suc)
            {
                // Started without awaiting, so the dialog closes without waiting for the logout to
                // finish.
                UserAccountHelper.DefaultAccount.UserLogoutAsync();
                UserAccountHelper.DefaultAccount.CurrentLoginStatusChanged -= DefaultAccount_CurrentLoginStatusChanged;
                CloseAction?.Invoke();
            }

        }
        private void AccountCancellation()
        {
            // The dialog's result task is not awaited, so this returns as soon as the dialog is
            // shown.
            DialogExtension.GetResultAsync<bool>(Dialog.Show<View.AccountCancellation>());
        }
        private void OnBuyVipComand()
        {
            UserAccountHelper.DefaultAccount.ShowPurchaseView("直接购买", false, "直接购买", "MainWindow");
        }
        private void Close()
        {
            // Result true marks a normal close for the dialog host; CloseAction is null-checked
            // because it is assigned from outside this class.
            Result = true;
            UserAccountHelper.DefaultAccount.CurrentLoginStatusChanged -= DefaultAccount_CurrentLoginStatusChanged;
            CloseAction?.Invoke();
        }
    }
}
