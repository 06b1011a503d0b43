using System;
using System.Linq;
using System.Text.RegularExpressions;
using TorlaVex.Account;
using TorlaVex.AccountPay;
using TorlaVex.Common.Enums;
using TorlaVex.Config;
using TorlaVex.Payment;
using TorlaVex.ServerCommunicate;
using TorlaVex.ServerCommunicate.CommonModel;
using Xunit;

namespace Tests
{
    /// <summary>007 TorlaVex.AccountPay as the host calls it, against stubs/Server.</summary>
    public class AccountPayTests
    {
        // Mono has no WPF; AccountHelper and AccountManager name WPF types (see stubs/WpfOnMono).
        static AccountPayTests() => WpfOnMono.StandIn.Install();

        /// <summary>Points 003's addresses at the stub server, fills AccountConfig and starts both helpers as the host does.</summary>
        private static AccountHelper Start()
        {
            foreach (var field in typeof(ServerCommunicateManager).GetFields().Concat(typeof(QRcodeModel).GetFields())
                .Where(f => f.IsStatic && f.FieldType == typeof(string) && ((string)f.GetValue(null) ?? "").StartsWith("https://")))
            {
                field.SetValue(null, Regex.Replace((string)field.GetValue(null), "^https://[^/]+", Stub.Url));
            }
            AccountConfig.PackageName = "com.test.accountpay";
            AccountConfig.PackageChannel = DataServicesPlatform.putao;
            AccountHelper.InitVersion("1.0.0");
            PayHelper.InitVersion("1.0.0");
            var helper = AccountHelper.Instance;
            Assert.NotNull(PayHelper.Instance);
            return helper;
        }

        [Fact]
        public void Start_InstanceStartsAccountAndPaymentManagers()
        {
            var helper = Start();
            Assert.Same(AccountManager.Instance.CurrentAccount, helper.UserInfo);
            Assert.NotNull(PaymentManager.Instance);
            Assert.True(helper.IsPutPlatform);
        }
    }
}
