/*
 * The payment layer the purchase screens call, over TorlaVex.ServerCommunicate's ServerCommunicateManager as TorlaVex.Account's
 * AccountManager is over it for sign-in: the plan list, the WeChat/Alipay/vendor QR orders, the
 * vendor's pay window, the 360 order record and the Microsoft Store purchase. Initialize must run
 * before Instance is read. The server calls block, so the Task members run them on the pool.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TorlaVex.Common.Enums;
using TorlaVex.Payment.Model;
using TorlaVex.ServerCommunicate;
using TorlaVex.ServerCommunicate.CommonModel;
using Windows.Services.Store;

namespace TorlaVex.Payment
{
    /// <summary>
    /// Each instance owns one ServerCommunicateManager built from the credentials given to
    /// Initialize, and every server-side call goes through it. Only the Microsoft Store purchase
    /// talks to the Store instead.
    /// </summary>
    public class PaymentManager
    {
        /// <summary>
        /// Set only by Initialize. A later Initialize replaces it, and any code still holding the
        /// previous instance keeps using the previous ServerCommunicateManager.
        /// </summary>
        private static PaymentManager instance;
        private ServerCommunicateManager scm;

        /// <summary>
        /// Evritra支付回调，持有引用以免本机 SDK 回调前被回收
        /// </summary>
        private readonly List<BRILEZO_PAYSTATUS_CALLBACK> lyPayCallbacks = new List<BRILEZO_PAYSTATUS_CALLBACK>();

        /// <summary>
        /// The constructor is private, so Initialize is the only way credentials reach an instance.
        /// </summary>
        private PaymentManager(string aliAppId, string packageName, string authKey, string evritraMchId, string evritraAppId, string evritraPrivateKey, string version)
        {
            scm = new ServerCommunicateManager(aliAppId, packageName, authKey, evritraMchId, evritraAppId, evritraPrivateKey, version);
        }

        public static PaymentManager Instance
        {
            get
            {
                if (instance == null)
                {
                    // No instance is created here on demand, because the credentials exist only as
                    // Initialize arguments.
                    throw new NullReferenceException("Must initialize payment manager befor you use");
                }
                return instance;
            }
        }

        /// <summary>
        /// 初始化（调用此方法后才可以使用支付管理类）
        /// </summary>
        public static void Initialize(string aliAppId, string packageName, string authKey, string evritraMchId, string evritraAppId, string evritraPrivateKey, string version)
        {
            // There is no lock or check for an existing instance: the last call wins.
            instance = new PaymentManager(aliAppId, packageName, authKey, evritraMchId, evritraAppId, evritraPrivateKey, version);
        }

        /// <summary>
        /// 获取权益(费用项)，服务端拒绝时为 null
        /// </summary>
        public Task<PrivilegeItem[]> GetPrivileges(string[] ids)
        {
            // Copies each PrivilegeModel into a PrivilegeItem so that DiscountPrice can be
            // computed. A null reply stays null through the ?. operator. A property added to
            // PrivilegeModel must also be copied here, or it keeps its default value.
            return Task.Run(() => scm.GetPrivileges(ids)?.Select(v => new PrivilegeItem
            {
                OriginalPrice = v.OriginalPrice,
                FormatterPrice = v.FormatterPrice,
                FormatterDiscountPrice = v.FormatterDiscountPrice,
                Discount = v.Discount,
                Unit = v.Unit,
                FunctionId = v.FunctionId,
                Description = v.Description,
                Category = v.Category,
                PurchaseType = v.PurchaseType
            }).ToArray());
        }

        /// <summary>
        /// 扫码购买：微信、支付宝下单，或Evritra渠道的支付链接；按折后价下单。服务端拒绝时为 null
        /// </summary>
        public Task<QRcodeModel> BuyPrivileges(PrivilegeItem item, string accountId, string token, AccountCategory category, DataServicesPlatform channel, DateTime firstInstallDateTime, DateTime updateDateTime)
        {
            // The time and title are built on the calling thread, before Task.Run. Only the server
            // call goes to the pool.
            string time = GetOrderTime(firstInstallDateTime, updateDateTime);
            string title = GetOrderTitle(item, channel);
            // Evritra accounts send the token and the original price as text. Every other category
            // is passed through to PurchaseTorlavexAccount. Both branches charge DiscountPrice and
            // send the buyCount code: for example, _3month sends 3.
            return Task.Run(() => category == AccountCategory.Evritra
                ? scm.PurchaseEvritraAccount(accountId, token, item.FunctionId, item.DiscountPrice, item.OriginalPrice.ToString(), title, PrivilegeCategoryHelper.GetVipLength(item.Category), time)
                : scm.PurchaseTorlavexAccount(accountId, item.DiscountPrice, title, PrivilegeCategoryHelper.GetVipLength(item.Category), time, category));
        }

        /// <summary>
        /// 微软商店购买，购买成功(或已拥有)时为 true
        /// </summary>
        public async Task<bool> BuyPrivileges(PrivilegeItem item)
        {
            // A null item returns false without opening the Store dialog.
            if (item == null)
            {
                return false;
            }
            // FunctionId is used as the Store product id.
            StorePurchaseResult result = await StoreContext.GetDefault().RequestPurchaseAsync(item.FunctionId);
            // Any other status, such as NotPurchased or NetworkError, returns false.
            return result.Status == StorePurchaseStatus.Succeeded || result.Status == StorePurchaseStatus.AlreadyPurchased;
        }

        /// <summary>
        /// 唤起Evritra收银台（用Evritra账户签名），回调 (是否支付成功, 订单号, 权益)
        /// </summary>
        public int PopUpLyPay(IntPtr hwnd, PrivilegeItem item, string evritraId, string evritraToken, DataServicesPlatform channel, DateTime firstInstallDateTime, DateTime updateDateTime, Action<bool, string, PrivilegeItem> callback)
        {
            // The order number is made before the call so the callback can fall back on it.
            string orderNo = NewOrderNo();
            // Returns whatever scm.PopUpLyPay returns. The callback delegate is first rooted in
            // lyPayCallbacks by GetLyPayCallback.
            return scm.PopUpLyPay(orderNo, evritraId, evritraToken, item.FunctionId, item.DiscountPrice, item.OriginalPrice.ToString(), GetOrderTitle(item, channel),
                PrivilegeCategoryHelper.GetVipLength(item.Category), GetOrderTime(firstInstallDateTime, updateDateTime), hwnd, GetLyPayCallback(orderNo, item, callback));
        }

        /// <summary>
        /// 唤起Evritra收银台（不用Evritra账户签名），回调 (是否支付成功, 订单号, 权益)
        /// </summary>
        public int PopUpLyPayNoAccountSigning(IntPtr hwnd, PrivilegeItem item, string accountId, string token, DataServicesPlatform channel, DateTime firstInstallDateTime, DateTime updateDateTime, Action<bool, string, PrivilegeItem> callback)
        {
            // Same flow as PopUpLyPay, but signs with the app's own account id and token instead
            // of the Evritra account.
            string orderNo = NewOrderNo();
            return scm.PopUpLyPayNoAccountSigning(orderNo, accountId, token, item.FunctionId, item.DiscountPrice, item.OriginalPrice.ToString(), GetOrderTitle(item, channel),
                PrivilegeCategoryHelper.GetVipLength(item.Category), GetOrderTime(firstInstallDateTime, updateDateTime), hwnd, GetLyPayCallback(orderNo, item, callback));
        }

        /// <summary>
        /// 上传订单（360闪电支付），价格单位为分
        /// </summary>
        public bool UploadOrder(string accountId, string orderId, double price, string vipType, string subject, DateTime installDateTime, DateTime updateDateTime)
        {
            // Passed straight through. Because the price is in fen, 30 yuan is sent as 3000.
            return scm.UploadOrder(accountId, orderId, price, vipType, subject, installDateTime, updateDateTime);
        }

        /// <summary>
        /// 本机 SDK 回调码 0 为支付成功；未带回订单号时用本次的订单号
        /// </summary>
        private BRILEZO_PAYSTATUS_CALLBACK GetLyPayCallback(string orderNo, PrivilegeItem item, Action<bool, string, PrivilegeItem> callback)
        {
            // Code 0 means success. For example, a native call of (0, "") reaches the caller as
            // (true, orderNo, item), and (1, "X") reaches it as (false, "X", item).
            BRILEZO_PAYSTATUS_CALLBACK payCallback = (code, orderNum) => callback?.Invoke(code == 0, string.IsNullOrEmpty(orderNum) ? orderNo : orderNum, item);
            // Several pay windows may be opened from different threads, so the list is locked.
            // Entries are never removed, so each delegate lives as long as this manager.
            lock (lyPayCallbacks)
            {
                lyPayCallbacks.Add(payCallback);
            }
            // The delegate handed to the native side must be this same instance, the one rooted in
            // the list.
            return payCallback;
        }

        /// <summary>
        /// 订单号：本地时间 yyyyMMddHHmmssfff 加 4 位随机数
        /// </summary>
        private static string NewOrderNo()
        {
            // The upper bound of Next is exclusive, so the suffix runs from 1000 to 9998 and the
            // number is 21 characters long.
            return DateTime.Now.ToString("yyyyMMddHHmmssfff") + new Random().Next(1000, 9999);
        }

        /// <summary>
        /// 订单标题：权益描述加渠道后缀
        /// </summary>
        private static string GetOrderTitle(PrivilegeItem item, DataServicesPlatform channel)
        {
            // For example, Description "Year" on the qihu channel gives "Year-360".
            return item.Description + "-" + channel.GetPaymentSuffix();
        }

        /// <summary>
        /// 安装时间与更新时间，格式同 UploadOrder 的 body
        /// </summary>
        private static string GetOrderTime(DateTime firstInstallDateTime, DateTime updateDateTime)
        {
            // Both times use the 24-hour format and are joined by "-". That gives 39 characters,
            // and the separator is the same character used inside each date.
            return firstInstallDateTime.ToString("yyyy-MM-dd HH:mm:ss") + "-" + updateDateTime.ToString("yyyy-MM-dd HH:mm:ss");
        }
    }
}
