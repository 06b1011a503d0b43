/*
 * Backs the membership prompt popup. It shows a reason text and offers two commands: one closes
 * the dialog with a false result, and the other opens the VIP purchase view.
 */
using System;
using System.Windows;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using HandyControl.Tools.Extension;
using TorlaVex.Common.Enums;
using TorlaVex.AccountPay.View;

namespace TorlaVex.AccountPay.ViewModel
{
    /// <summary>
    /// 面板Vip弹窗提示
    /// </summary>
    public class PopUpPromptViewModel : ViewModelBase, IDialogResultable<bool>
    {
        private string _vipReason;


        /// <summary>
        /// Result and CloseAction come from IDialogResultable&lt;bool&gt;. CloseAction is assigned
        /// from outside; if it is never set, closing does nothing.
        /// </summary>
        public bool Result { get; set; }

        public Action CloseAction { get; set; }

        public RelayCommand CloseCommand { get; set; }

        public RelayCommand OpenCommand { get; set; }


        /// <summary>
        /// The setter raises PropertyChanged on every assignment, even when the text is unchanged.
        /// </summary>
        public string VipReason
        {
            get { return _vipReason; }
            set
            {
                _vipReason = value;
                RaisePropertyChanged("VipReason");
            }
        }
        public string OpenVipSource { get; set; }
        public string OwnerWindow { get; set; }


        public PopUpPromptViewModel()
        {
            CloseCommand = new RelayCommand(CloseCommandMethod);
            OpenCommand = new RelayCommand(OpenCommandMethod);
        }

        /// <summary>
        /// Invoke runs on the UI dispatcher and waits, so Result is already false when CloseAction
        /// closes the dialog.
        /// </summary>
        private void CloseCommandMethod()
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                Result = false;
                CloseAction?.Invoke();
            });
        }

        /// <summary>
        /// Forwards the stored source and owner window name to ShowVipView, and leaves this prompt
        /// open.
        /// </summary>
        private async void OpenCommandMethod()
        {
            PayHelper.Instance.ShowVipView(OpenVipSource,OwnerWindow);
        }
    }
}
