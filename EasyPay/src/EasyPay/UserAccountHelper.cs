/*
 * Holds the module's shared static state: the sales platform, the login way derived from it, the
 * account object picked by runtime environment, a countdown timer and fetched one-time prices.
 * Initialize stores credentials in AccountConfig, records the platform and first launch time, then
 * starts the countdown. For the first 24 hours after first launch, a 30 ms DispatcherTimer raises
 * CountdownTask on each tick. GetDaysOncePrice posts a product id chosen by IsPutPlatform to the
 * pay server in the background and fills OnceDaysPrices on an OK reply.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Interop;
using System.Windows.Threading;
using RestSharp;

namespace EasyPay
{
    public class UserAccountHelper
    {
        //激活谁
        public static Enums.LoginWay CurrentLoginWay
        {
            get
            {
                // Recomputed on each read, so it follows later changes to CurrentPlatform: 礼品中心
                // gets one login way and every other platform gets the other.
                return CurrentPlatform == CommonLibrary.Enums.DataServicesPlatform.礼品中心 ? Enums.LoginWay.EvritraSDK : Enums.LoginWay.AlipayOrWechat;
            }
        }
        public UserAccountHelper()
        {
           
        }
        public static bool IsDisplayAdvertisement = false;
        /// <summary>
        /// Parsed by StartTimer with Convert.ToDateTime; null or empty means no countdown.
        /// </summary>
        public static string FirstLaunchTime { get; set; }
        public static CommonLibrary.Enums.DataServicesPlatform CurrentPlatform { get; set; }

        public static event Action<object, EventArgs> CountdownTask;
        public static DispatcherTimer CouponCountDownTimer;
        /// <summary>
        /// Null until a price request succeeds, then replaced whole from a thread-pool thread.
        /// </summary>
        public static Model.PrivilegeItem[] OnceDaysPrices { get; set; }

        public static bool IsEvritraLYMode { 
            get{
                // CurrentLoginWay is itself derived from CurrentPlatform, so this is true exactly
                // when the platform is 礼品中心.
                return CurrentLoginWay == Enums.LoginWay.EvritraSDK && CurrentPlatform == CommonLibrary.Enums.DataServicesPlatform.礼品中心;
            } 
        }
        public static bool IsPutPlatform
        {
            get
            {
                return CurrentPlatform == CommonLibrary.Enums.DataServicesPlatform.拼图侠 || CurrentPlatform == CommonLibrary.Enums.DataServicesPlatform.阿里巴巴 ||
                       CurrentPlatform == CommonLibrary.Enums.DataServicesPlatform.AmazonPico || CurrentPlatform == CommonLibrary.Enums.DataServicesPlatform.OneStoreAPP || CurrentPlatform == CommonLibrary.Enums.DataServicesPlatform.软件助手 || CurrentPlatform == CommonLibrary.Enums.DataServicesPlatform.奇珍阁;
            }
        }

        // 默认账户
        public const string defaultRole = "a";

        public static IUserAccount DefaultAccount { get; private set; } 
        /// <summary>
        /// FirstLaunchTime is set before StartTimer because StartTimer returns early when it is
        /// empty.
        /// </summary>
        public static void Initialize(string wechatAppID, string wechatSecretID, string aliAPPID, string packageName, string authKey, string channelName
            , string versionCode, string dateTime, CommonLibrary.Enums.DataServicesPlatform platform)
        {
            AccountConfig.WeChatLogin_WebURL_Arg_APPID = wechatAppID;
            AccountConfig.WeChatLogin_AUTHURL_Arg_Secret = wechatSecretID;
            AccountConfig.ALILogin_WebURL_Arg_APPID = aliAPPID;
            AccountConfig.Lantanex_AUTH_PackageName = packageName;
            AccountConfig.Lantanex_AUTH_Salt = authKey;
            AccountConfig.Lantanex_ChannelName = channelName;
            AccountConfig.Lantanex_AUTH_PackageVersionCode = versionCode;
            CurrentPlatform = platform;
            FirstLaunchTime = dateTime;
            StartTimer();
        }
        static UserAccountHelper()
        {
            if (Tool.EnvironmentHelper.IsUWPEnvironment)
            {
                DefaultAccount = new MicrosoftUserAccount();
            }
            else//微信和支付宝都用一个类型
            {
                DefaultAccount = new NationUserAccount();
            }  
            
        }

        public static void StartTimer()
        {
            if (string.IsNullOrEmpty(FirstLaunchTime)) return;
            // Example: first launch at 10:00 and now 20:00 the same day; 10:00 plus 24 h is still
            // ahead, so Compare returns a positive value and the countdown starts. At 10:00 the
            // next day or later it returns zero or less and no timer is made.
            var entertime = DateTime.Compare(Convert.ToDateTime(FirstLaunchTime).AddHours(24), DateTime.Now);
            if (entertime > 0)
            {
                CouponCountDownTimer = new DispatcherTimer()
                {
                    Interval = new TimeSpan(0, 0, 0, 0, 30)
                };

                CouponCountDownTimer.Tick += (a, b) =>
                {
                    CountdownTask?.Invoke(a, b);
                };
                CouponCountDownTimer.Start();
            }
        }

        public static void GetDaysOncePrice()
        {
            try
            {
                string[] productIds = new string[1];
                if (IsPutPlatform)
                {
                    productIds = new string[] { "0376" };
                }
                else
                {
                    productIds = new string[] { "0403" };
                }
                // Returns before the request finishes, so OnceDaysPrices may still be null or old
                // afterwards; the catch covers only the work before this call.
                Task.Run(() =>
                {
                    var json = JsonModel.LantanexJsonModel.GetPriceItemModel(productIds);
                    var request = new RestSharp.RestRequest(AccountConfig.OncePriceServerUrl + "pay/price/getPrice", RestSharp.Method.POST, RestSharp.DataFormat.Json);
                    request.AddJsonBody(json);

                    var client = new RestSharp.RestClient() { Timeout = 30000 };
                    var response = client.Post<JsonModel.LantanexWrapPrivilegeJsonModel>(request);

                    // On a failed reply, OnceDaysPrices keeps its previous value.
                    if (Utils.QRCodeHelper.IsNetResultOK(response))
                    {
                        // The mapped items are sorted with PrivilegeItem's default comparer, so
                        // that type's ordering decides the array order.
                        OnceDaysPrices = response.Data.data.Select(v =>
                        {
                            return new Model.PrivilegeItem()
                            {
                                Key = v.functionId,
                                Price = v.price.ToString(),
                                DigitalPrice = v.price,
                                Title = v.subject,
                                VIPType = v.buyCount
                            };
                        })
                        .OrderBy(v => v)
                        .ToArray();
                    }
                });
            }
            catch (Exception)
            {

            }

        }
    }
}
