/*
 * Backs a login dialog that offers two third-party login choices. Each choice records the click,
 * sets the Win32 login type, and awaits ThirdPartLoginAsync. Result is set and the dialog closed
 * only when that call returns true, so a failed or cancelled login leaves the dialog open. Close
 * dismisses the dialog without touching Result.
 */
using EasyPay.Enums;
using EasyPay.View;
using GalaSoft.MvvmLight.Command;
using HandyControl.Tools.Extension;
using System;

namespace EasyPay.ViewModel
{
    public class UserLoginViewModel : IDialogResultable<bool>
    {
        public RelayCommand CloseCommand { get; set; }
        public RelayCommand AliPayCommand { get; set; }
        public RelayCommand WechatCommand { get; set; }
        public bool Result { get; set; }
        public Action CloseAction { get; set; }

        public UserLoginViewModel()
        {
            CloseCommand = new RelayCommand(OnClose);
            AliPayCommand = new RelayCommand(OnAliPay);
            WechatCommand = new RelayCommand(OnWechat);
        }

        /// <summary>
        /// Leaves Result at its current value, which stays false unless a login succeeded.
        /// </summary>
        public void OnClose()
        {
            CloseAction?.Invoke();
        }

        public async void OnAliPay()
        {
            NetPowAnalysisMain.TorlaVexAnsay.TorlaVexHelp.LoginStatueReport("点击登录", "0");
            UserAccountHelper.DefaultAccount.SetWin32LoginType(() => LoginType.ALI);
            if (await UserAccountHelper.DefaultAccount.ThirdPartLoginAsync())
            {
                Result = true;
                CloseAction?.Invoke();
            }
        }

        public async void OnWechat()
        {
            NetPowAnalysisMain.TorlaVexAnsay.TorlaVexHelp.LoginStatueReport("点击登录", "0");
            UserAccountHelper.DefaultAccount.SetWin32LoginType(() => LoginType.Wechat);
            if (await UserAccountHelper.DefaultAccount.ThirdPartLoginAsync())
            {
                Result = true;
                CloseAction?.Invoke();
            }
        }




    }
}
