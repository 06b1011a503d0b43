/*
 * Backs the personal info popup. Its display properties are computed on every read from
 * AccountHelper and AccountManager, so they reflect the account state at the moment a binding
 * reads them. The setters only store into backing fields, which the getters don't read, and then
 * raise PropertyChanged; assigning any value is therefore a way to make a binding re-read. The
 * commands forward login, logout, refresh and opening the purchase view to AccountHelper and
 * PayHelper, closing the popup through CloseAction where needed.
 */
using System;
using System.Windows;
using System.Windows.Media;
using CamoryUI;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using HandyControl.Tools.Extension;
using TorlaVex.Account;
using TorlaVex.Tool.Utils;

namespace TorlaVex.AccountPay.ViewModel
{
    /// <summary>
    /// 个人信息弹窗
    /// </summary>
    public class UserInfoVieModel : ViewModelBase, IDialogResultable<bool>
    {
        private string _vipExpired;
        private string _vipTip;

        private ImageSource _headImg;

        private string _renewVip;

        private Visibility _userVipImg;

        private Visibility _headImgVipIcon;

        /// <summary>
        /// 打开会员
        /// </summary>
        public RelayCommand OpenVipCommand { get; set; }
        /// <summary>
        /// 会员迁移
        /// </summary>
        public RelayCommand MemberMigrationCommand { get; set; }
        /// <summary>
        /// 关闭弹窗
        /// </summary>
        public RelayCommand CloseCommand { get; set; }
        /// <summary>
        /// 退出登录
        /// </summary>
        public RelayCommand LoginOutCommand { get; set; }
        /// <summary>
        /// 登录
        /// </summary>
        public RelayCommand LoginUserCommand { get; set; }
        /// <summary>
        /// 刷新VIP信息
        /// </summary>
        public RelayCommand RefreshCommand { get; set; }

        /// <summary>
        /// 会员时间
        /// </summary>
        public string VipExpired
        {
            get
            {
                // An expiry earlier than now replaces the date with a localized no-plan message.
                // Otherwise the date is printed in yyyy-MM-dd form.
                if (AccountHelper.Instance.VipExpired < DateTime.Now)
                    return "Nopackageavailable".GetLang(); //"没有可用的套餐"

                return AccountHelper.Instance.VipExpired.ToString("yyyy-MM-dd");
            }
            set
            {
                _vipExpired = value;
                RaisePropertyChanged("VipExpired");
            }
        }

        public bool Result { get; set; }

        public Action CloseAction { get; set; }


        public string VipTip
        {
            get
            {
                // Permanent membership is checked first, so it takes precedence over the IsVip
                // branch.
                if (AccountHelper.Instance.IsForeverVip)
                    return "NoExpiration".GetLang(); //"您的会员无过期时间"
                if (AccountHelper.Instance.IsVip)
                {
                    // The int cast truncates toward zero: 3.9 days left shows as 3, and less than
                    // a day shows 0.
                    var time = (AccountHelper.Instance.VipExpired - DateTime.Now);
                    return "Membersand".GetLang() + (int)time.TotalDays + "dayswillitexpire".GetLang(); //会员剩余时间 + 天数 + 后到期
                }

                return "ClicktoactivateVIP".GetLang(); //"点击开通会员";
            }
            set
            {
                _vipTip = value;
                RaisePropertyChanged("VipTip");
            }
        }

        public ImageSource HeadImg
        {
            get
            {
                // When IsPutPlatform is true, the current account's HeadImage is decoded from
                // Base64. Otherwise a default header image packaged with the assembly is loaded.
                if (AccountHelper.Instance.IsPutPlatform)
                    return ImageSourceHelper.Base64ToImageSource(AccountManager.Instance.CurrentAccount.HeadImage);
                return ImageSourceHelper.GetBitImageSource(@"pack://application:,,,/TorlaVex.AccountPay;component/Resource/Image/UserInfo/header.png");
            }
            set
            {
                _headImg = value;
                RaisePropertyChanged("HeadImg");
            }
        }



        public string RenewVip
        {
            get
            {
                // Three labels in priority order: permanent first, then renew for an active
                // member, otherwise activate.
                if (AccountHelper.Instance.IsForeverVip)
                    return "PermanentMember".GetLang(); //"永久会员";
                return AccountHelper.Instance.IsVip ? "RenewalOfMembership".GetLang() : "ActivateMembership".GetLang(); //续费会员 : "开通会员"
            }
            set
            {
                _renewVip = value;
                RaisePropertyChanged("RenewVip");
            }
        }

        /// <summary>
        /// UserVipImg and HeadImgVipIcon use the same IsVip test, so both icons appear or hide
        /// together.
        /// </summary>
        public Visibility UserVipImg
        {
            get
            {
                if (AccountHelper.Instance.IsVip)
                    return Visibility.Visible;
                return Visibility.Collapsed;
            }
            set
            {
                _userVipImg = value;
                RaisePropertyChanged("UserVipImg");
            }
        }

        public Visibility HeadImgVipIcon//头像区域vip图标显示
        {
            get
            {
                if (AccountHelper.Instance.IsVip)
                    return Visibility.Visible;
                return Visibility.Collapsed;
            }
            set
            {
                _headImgVipIcon = value;
                RaisePropertyChanged("HeadImgVipIcon");
            }
        }


        public UserInfoVieModel()
        {
            OpenVipCommand = new RelayCommand(OpenVip);
            CloseCommand = new RelayCommand(Close);
            LoginOutCommand = new RelayCommand(LoginOut);
            LoginUserCommand = new RelayCommand(LoginUser);
            RefreshCommand = new RelayCommand(Refresh);
        }

        /// <summary>
        /// Delegates the refresh to AccountHelper.RefreshAllVip; this method raises no change
        /// notifications itself.
        /// </summary>
        private void Refresh()
        {
            AccountHelper.Instance.RefreshAllVip();
        }

        private void LoginUser()
        {
            AccountHelper.Instance.Login();
        }

        /// <summary>
        /// Logs out before closing; Close does nothing if CloseAction was never assigned.
        /// </summary>
        private void LoginOut()
        {
            AccountHelper.Instance.LoginOut();
            Close();
        }

        private void Close()
        {
            CloseAction?.Invoke();
        }

        /// <summary>
        /// Closes this popup before opening the purchase view, passing a fixed source label and the
        /// owner name "Main".
        /// </summary>
        private void OpenVip()
        {
            CloseAction?.Invoke();
            PayHelper.Instance.ShowVipView("个人中心", "Main");
        }
    }
}
