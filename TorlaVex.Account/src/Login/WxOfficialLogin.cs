/*
 * Signs in by QR code. The account server issues a code and a signature, and a modal window shows
 * the code. A background task then polls the server once a second for the scan state. When the
 * server reports a completed scan with an openid, the task looks the account up, marks success and
 * closes the window. Login returns that account once the dialog ends, or null after expiry or when
 * the user closes the window.
 */
using TorlaVex.Account.Interface;
using TorlaVex.Account.Model;
using TorlaVex.Common.Enums;
using TorlaVex.ServerCommunicate;
using TorlaVex.ServerCommunicate.CommonModel;
using System;
using System.Linq;
using System.Threading.Tasks;
using JsonModel = TorlaVex.ServerCommunicate.JsonModel;

namespace TorlaVex.Account.Login
{
    internal class WxOfficialLogin : ILoginout
    {
        private readonly ServerCommunicateManager scm;
        public WxOfficialLogin(ServerCommunicateManager scm)
        {
            this.scm = scm;
        }

        public bool IsDebug { get; set; }

        public string GetDeviceId()
        {
            // This login type offers no device id; calling it always throws.
            throw new NotSupportedException();
        }

        public AccountInfo Login()
        {
            // A missing ticket throws instead of returning null, unlike the other failure paths.
            var qrcodeData = scm.GetWxOfficialAccountQrcode();
            if (qrcodeData == null)
            {
                throw new Exception("获取微信公众号登录票据失败");
            }

            AccountInfo account = null;
            // Invoke blocks the caller until ShowDialog returns, so account is final when it is
            // read below.
            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                var win = AccountManager.Instance.CreateQrcodeWindow(out var vm);
                vm.QrcodeState = JsonModel.LoginQrcodeState.Unscan;
                // Shared with the polling task and cleared when the window closes, so the loop
                // stops within about a second.
                bool stateTaskRun = true;
                win.Loaded += (s, e) =>
                {
                    vm.Qrcode = qrcodeData.Qrcode;
                    Task.Run(() =>
                    {
                        // The 60-second limit starts when the window loads; with a one-second
                        // sleep before each check, that gives roughly 60 polls before the state
                        // turns Expired.
                        DateTime expired = DateTime.Now.AddSeconds(60);
                        while (stateTaskRun)
                        {
                            System.Threading.Thread.Sleep(1000);

                            if (DateTime.Now > expired)
                            {
                                vm.QrcodeState=JsonModel.LoginQrcodeState.Expired;
                                break;
                            }
                            // An error in a single poll is swallowed, and the next pass retries.
                            try
                            {
                                var res = scm.GetWxOfficialAccountQrcodeState(qrcodeData.SignData);
                                if(res==null || res.State==JsonModel.LoginQrcodeState.Expired)
                                {
                                    vm.QrcodeState = JsonModel.LoginQrcodeState.Expired;
                                    break;
                                }

                                // Unscan keeps polling; any state other than the three handled
                                // here also loops again.
                                if(res.State == JsonModel.LoginQrcodeState.Unscan)
                                {
                                    vm.QrcodeState = JsonModel.LoginQrcodeState.Unscan;
                                    continue;
                                }

                                if(res.State == JsonModel.LoginQrcodeState.Scanned)
                                {
                                    // The server's openid serves as the account id; a null lookup
                                    // still ends polling with Scanned.
                                    account = LoginById(res.OpenId);
                                    vm.QrcodeState = JsonModel.LoginQrcodeState.Scanned;
                                    break;
                                }
                            }
                            catch { }
                        }

                        // Only success closes the window; after expiry it stays open showing the
                        // expired state.
                        if (vm.QrcodeState == JsonModel.LoginQrcodeState.Scanned)
                        {
                            // Closing must happen on the UI thread; BeginInvoke queues it without
                            // blocking the polling task.
                            System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() => {
                                win.Close();
                            }));
                        }
                    });
                };
                win.Closed += (s, e) => {
                    stateTaskRun = false;
                };
                win.ShowDialog();
            });
            return account;
        }

        public AccountInfo LoginById(string Id)
        {
            // Looks the account up under the Wechat category but records WechatOfficial as the
            // login type.
            var account = scm.GetTorlavexAccountById(Id, AccountCategory.Wechat);
            if (account == null)
            {
                return null;
            }

            AccountInfo info = new AccountInfo
            {
                CacheTime = DateTime.Now,
                Id = account.LoginId,
                IsVip = account.IsVip,
                LoginType = AccountCategory.WechatOfficial,
                UserName = account.Id,
                VipExpired = account.Expired,
                Token = account.Token,
            };

            if (account.Functions != null)
            {
                info.Functions = account.Functions.Select(c => new Model.Function()
                {
                    DateExpired = c.DateExpired,
                    FunctionId = c.FunctionId,
                    PurchaseType = c.PurchaseType,
                    TimeStart = c.TimeStart,
                    UseNumber = c.UseNumber
                }).ToArray();
            }
            return info;
        }

        public void Logout()
        {
        }
    }
}
