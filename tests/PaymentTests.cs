using CamoryUI;
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using TorlaVex.Common.Enums;
using TorlaVex.Payment;
using TorlaVex.Payment.Model;
using TorlaVex.ServerCommunicate;
using TorlaVex.ServerCommunicate.CommonModel;
using TorlaVex.Tool.Utils;
using Xunit;

namespace Tests
{
    /// <summary>
    /// TorlaVex.Payment, TorlaVex.AnalysisReport, TorlaVex.Tool and CamoryUI as 007 calls them,
    /// against stubs/Server and the native stand-in.
    /// </summary>
    public class PaymentTests
    {
        /// <summary>Points every address 003 names at the stub server and starts PaymentManager as PayHelper does.</summary>
        private static PaymentManager Start()
        {
            foreach (var field in typeof(ServerCommunicateManager).GetFields().Concat(typeof(QRcodeModel).GetFields())
                .Where(f => f.IsStatic && f.FieldType == typeof(string) && ((string)f.GetValue(null) ?? "").StartsWith("https://")))
            {
                field.SetValue(null, Regex.Replace((string)field.GetValue(null), "^https://[^/]+", Stub.Url));
            }
            PaymentManager.Initialize("aliApp", "com.test.payment", "salt", "1001", "2002", "", "1.0.0");
            return PaymentManager.Instance;
        }

        private static PrivilegeItem Item(PrivilegeCategory category = PrivilegeCategory._1month) => new PrivilegeItem
        {
            Category = category, Description = "会员", Discount = 1, Unit = "CNY", OriginalPrice = 19.9, FunctionId = "0610", PurchaseType = "subscribe"
        };

        [Fact]
        public void GetLang_GivesTheTextOfEachKey007Uses()
        {
            foreach (var key in new[] { "FreeTimeEx", "NeedVip", "Nopackageavailable", "NoExpiration", "Membersand", "dayswillitexpire", "ClicktoactivateVIP", "PermanentMember", "RenewalOfMembership", "ActivateMembership" })
            {
                Assert.NotEqual(key, CUI.GetLang(key));
                Assert.Equal(CUI.GetLang(key), key.GetLang());
            }
            Assert.Equal("永久会员", "PermanentMember".GetLang());
            Assert.Equal("NoSuchKey", "NoSuchKey".GetLang());
        }
    }
}
