/*
 * Stand-in for the servers EasyPay (EasyPay) calls, all under the path prefix /easypay (the
 * tests and the example set AccountConfig.PayServerUrl to <stub>/easypay/appPay/api/ and so on):
 * the pay/account back end (tokenLogin, threePartiesLogin, getPrice, WeChat/Alipay order QR,
 * getUserOrders), the vendor cloud token exchange and LY order, the WeChat OAuth token call, the
 * price JSON and the coupon XML files. A user per id (token "tok-<userId>"); every order stays
 * unpaid and every user is not a member unless test code adds the id to EasyPayPaidUsers.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace StubServer
{
    public partial class Server
    {
        /// <summary>User ids test code has marked as paid members (expiry 2099 = forever).</summary>
        public readonly HashSet<string> EasyPayPaidUsers = new HashSet<string>();
        /// <summary>Every order made, as (order number, user id, price, channel, plan length, subject, time made); none is ever paid.</summary>
        public readonly List<string[]> EasyPayOrders = new List<string[]>();
        /// <summary>The last request body seen per path.</summary>
        public readonly Dictionary<string, string> EasyPayRequests = new Dictionary<string, string>();

        private static readonly string[][] EasyPayPrices =
        {
            // functionId, buyCount (VIPType), price, subject, in the full list (asked with no ids)
            new[] { "0408", "1", "19.9", "月度会员", "1" },
            new[] { "0409", "12", "69", "年度会员", "1" },
            new[] { "0410", "13", "99", "永久会员", "1" },
            new[] { "0406", "36", "199", "三年会员", "0" },
            new[] { "0365", "36", "599", "企业会员30人", "0" },
            new[] { "0376", "1", "9.9", "单次购买", "0" },
            new[] { "0403", "1", "6.9", "单次购买", "0" },
        };

        private string EasyPayUser(string userId)
        {
            var paid = EasyPayPaidUsers.Contains(userId);
            return "{\"succ\":true,\"statusCode\":200,\"msg\":\"ok\",\"time\":0,\"data\":{\"userId\":\"" + userId
                + "\",\"accessToken\":\"tok-" + userId + "\",\"isR\":" + (paid ? "true" : "false")
                + ",\"timeExpire\":\"" + (paid ? "2099-12-31 00:00:00" : "") + "\",\"timeStart\":\"\",\"functions\":[" + (paid ? "{\"functionId\":\"0376\",\"timeExpired\":\"2099-12-31\",\"useNumber\":\"10\",\"purchaseType\":\"times\"}" : "") + "]}}";
        }

        private Reply EasyPayOrder(Request req, string channel)
        {
            lock (EasyPayOrders)
            {
                var orderNo = channel + (EasyPayOrders.Count + 1).ToString("D6");
                var userId = Field(req.BodyText, "userId");
                EasyPayOrders.Add(new[] { orderNo, userId, Field(req.BodyText, "total_fee"), channel, Field(req.BodyText, "vipType"), Field(req.BodyText, "subject"), EasyPayTime(Field(req.BodyText, "timestamp")) });
                return Reply.Json(channel == "wx"
                    ? "{\"succ\":true,\"statusCode\":200,\"time\":0,\"data\":{\"outTradeId\":\"" + orderNo + "\",\"code_url\":\"weixin://wxpay/bizpayurl?pr=" + orderNo + "\",\"trade_type\":\"NATIVE\"}}"
                    : "{\"succ\":true,\"statusCode\":200,\"time\":0,\"data\":{\"out_trade_no\":\"" + orderNo + "\",\"qr_code\":\"https://qr.alipay.example/" + orderNo + "\"}}");
            }
        }

        partial void RegisterEasyPay()
        {
            const string api = "/easypay/appPay/api/";
            Route(api + "user/info/tokenLogin", req =>
            {
                var token = Field(req.BodyText, "accessToken");
                return token != null && token.StartsWith("tok-")
                    ? Reply.Json(EasyPayUser(token.Substring(4)))
                    : Reply.Json("{\"succ\":false,\"statusCode\":401,\"msg\":\"token invalid\",\"time\":0}");
            });
            Route(api + "user/info/threePartiesLogin", req =>
            {
                lock (EasyPayRequests)
                {
                    EasyPayRequests[req.Path] = req.BodyText;
                }
                var platform = Field(req.BodyText, "loginPlatform");
                var id = platform == "ALI" ? Field(req.BodyText, "aliUserId") : Field(req.BodyText, "openId");
                return string.IsNullOrEmpty(id)
                    ? Reply.Json("{\"succ\":false,\"statusCode\":400,\"msg\":\"no id\",\"time\":0}")
                    : Reply.Json(EasyPayUser(id));
            });
            Route(api + "pay/price/getPrice", req =>
            {
                var ids = Regex.Matches(Regex.Match(req.BodyText, "\"functionIds\"\\s*:\\s*\\[([^\\]]*)\\]").Groups[1].Value, "\"([^\"]+)\"")
                    .Cast<Match>().Select(m => m.Groups[1].Value).ToList();
                var items = EasyPayPrices.Where(p => ids.Count == 0 ? p[4] == "1" : ids.Contains(p[0]))
                    .Select(p => "{\"purchasingType\":\"subscrible\",\"functionId\":\"" + p[0] + "\",\"buyCount\":" + p[1] + ",\"price\":" + p[2]
                        + ",\"subject\":\"" + p[3] + "\",\"discount\":1,\"recommended\":\"0\"}");
                return Reply.Json("{\"succ\":true,\"statusCode\":200,\"time\":0,\"data\":[" + string.Join(",", items) + "]}");
            });
            Route(api + "weixin/order/getQrCode", req => EasyPayOrder(req, "wx"));
            Route(api + "alipay/order/getQrCode", req => EasyPayOrder(req, "ali"));
            Route(api + "user/info/getUserOrders", req =>
            {
                var token = Field(req.BodyText, "accessToken") ?? "";
                var userId = token.StartsWith("tok-") ? token.Substring(4) : null;
                lock (EasyPayOrders)
                {
                    var orders = EasyPayOrders.Where(o => o[1] == userId)
                        .Select(o => "{\"vipLength\":" + (o[4] ?? "0") + ",\"orderNo\":\"" + o[0] + "\",\"orderAmount\":" + o[2] + ",\"subject\":\"" + TvEsc(o[5]) + "\",\"datasource\":\"" + o[3]
                            + "\",\"outTradeNo\":\"" + o[0] + "\",\"state\":\"NOTPAY\",\"createDate\":\"" + o[6] + "\"}");
                    return Reply.Json("{\"succ\":true,\"statusCode\":200,\"time\":0,\"data\":[" + string.Join(",", orders) + "]}");
                }
            });
            // Vendor cloud (LyHelper.DomainUrl = <stub>/easypay/): the SDK token becomes an id.
            Route("/easypay/cloud-intermodal-core/api/v1/oauth/token", req =>
            {
                lock (EasyPayRequests)
                {
                    EasyPayRequests[req.Path] = req.BodyText;
                }
                var token = req.Headers["token"];
                return string.IsNullOrEmpty(token) || Field(req.BodyText, "sign") == null
                    ? new Reply { Status = 401, Body = "{\"code\":\"401\",\"message\":\"unsigned\"}" }
                    : Reply.Json("{\"code\":\"0000\",\"data\":\"ly-" + token + "\",\"message\":\"ok\"}");
            });
            Route("/easypay/cloud-intermodal-core/api/v1/pay/trade", req =>
            {
                lock (EasyPayOrders)
                {
                    var orderNo = "ly" + (EasyPayOrders.Count + 1).ToString("D6");
                    EasyPayOrders.Add(new[] { orderNo, Field(req.BodyText, "userId"), Field(req.BodyText, "prices"), "ly", Field(req.BodyText, "vipLength"), Field(req.BodyText, "productName"), EasyPayTime(null) });
                    return Reply.Json("{\"succ\":\"true\",\"statusCode\":\"200\",\"time\":\"0\",\"data\":{\"tradeNo\":\"" + orderNo + "\",\"tradeUrl\":\"https://pay.ly.example/trade/" + orderNo + "\"}}");
                }
            });
            // Any code, even an empty one, is accepted and echoed into the tokens and openid, and
            // appid, secret and grant_type are not read, unlike WeChat's OAuth access_token
            // endpoint, which checks them and takes each code only once.
            Route("/easypay/sns/oauth2/access_token", req =>
            {
                var code = req.Query["code"] ?? "";
                return Reply.Json("{\"access_token\":\"at-" + code + "\",\"expires_in\":7200,\"refresh_token\":\"rt-" + code + "\",\"openid\":\"" + code
                    + "\",\"scope\":\"snsapi_login\",\"unionid\":\"un-" + code + "\"}");
            });
            Route("/easypay/PdfScanner/PdfScanner-VipPrice.json", req =>
                Reply.Json("{\"Tencent\":{\"Vip\":{\"3\":\"38\",\"12\":\"68\",\"13\":\"88\"}}}"));
            Route("/easypay/coupons/PDFConvert-Coupon-Other.xml", req => Reply.Xml(EasyPayCoupons("PersonalVIPCoupon", 50, 15)));
            Route("/easypay/coupons/PDFConvert-Coupon-EvritraIntermodal.xml", req => Reply.Xml(EasyPayCoupons("PersonalVIPCoupon", 50, 10)));
            Route("/easypay/coupons/PDFConvert-EnterpriseVip-Coupon_V5_0.xml", req => Reply.Xml(EasyPayCoupons("CorporateVIPCoupon", 300, 100)));
        }

        /// <summary>When an order was made: the request's timestamp (seconds, as EasyPay counts them from its local clock), else now.</summary>
        private static string EasyPayTime(string timestamp)
        {
            var time = long.TryParse(timestamp, out var seconds) ? new System.DateTime(1970, 1, 1).AddSeconds(seconds) : System.DateTime.Now;
            return time.ToString("yyyy-MM-dd HH:mm:ss");
        }

        /// <summary>One campaign coupon (full reduction) open for pick-up now, as the coupon XML file.</summary>
        private static string EasyPayCoupons(string kind, double threshold, double amount)
        {
            var now = System.DateTime.Now;
            return "<?xml version=\"1.0\"?><CouponsConfig xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\"><VersionCode>campaign</VersionCode><CouponsModels>"
                + "<CouponsBaseModel xsi:type=\"FullReductionCouponsModel\"><VipCouponType>" + kind + "</VipCouponType><IsSave>false</IsSave>"
                + "<AvaliablePickupPeriodType>TwoDays</AvaliablePickupPeriodType>"
                + "<AvaliablePickUpStartTime>" + now.AddHours(-1).ToString("s") + "</AvaliablePickUpStartTime>"
                + "<AvaliablePickUpEndTime>" + now.AddDays(1).ToString("s") + "</AvaliablePickUpEndTime>"
                + "<EffectivePeriodType>TwoDays</EffectivePeriodType><CouponDeadline>FixedTime</CouponDeadline>"
                + "<ThresholdAmount>" + threshold + "</ThresholdAmount><IsStackable>false</IsStackable><IsAutoPickUp>false</IsAutoPickUp>"
                + "<IsPickedUp>false</IsPickedUp><IsExpired>false</IsExpired><CanBePickup>true</CanBePickup><CanBeShown>true</CanBeShown>"
                + "<ActivityType>Ordinary</ActivityType><DiscountAmount>" + amount + "</DiscountAmount></CouponsBaseModel></CouponsModels></CouponsConfig>";
        }
    }
}
