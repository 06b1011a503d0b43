/*
 * Stand-in for the servers TorlaVex.ServerCommunicate calls: the pay/account back end
 * (/appPay/api/..., /appOther/api/oss/secretKey, /account/api/wx/officialAccount/...), the vendor
 * cloud (oauth/token, pay/query/trade), WeChat Pay's order query (XML) and Alipay's gateway.
 * Sign-in answers per id; the price list answers the plans it holds by id (TorlaVexPlans); counted
 * uses go down by one per call; every order stays unpaid
 * (NOTPAY / WAIT_BUYER_PAY / payStatus 0, isR false) unless test code puts it into the state below.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;

namespace StubServer
{
    public partial class Server
    {
        /// <summary>User ids (the back end's userId) that test code has made VIP (isR true).</summary>
        public readonly HashSet<string> TorlaVexPaidUsers = new HashSet<string>();
        /// <summary>Trade numbers that test code has marked paid; every other order stays unpaid.</summary>
        public readonly HashSet<string> TorlaVexPaidOrders = new HashSet<string>();
        /// <summary>Official-account scenes (sceneStr) that test code has marked scanned.</summary>
        public readonly HashSet<string> TorlaVexScannedScenes = new HashSet<string>();
        /// <summary>Vendor tokens and the vendor id each is exchanged for; the native stand-in's user is in it.</summary>
        public readonly Dictionary<string, string> EvritraTokens = new Dictionary<string, string> { { "brilezo-local-user-token", "evritra-local-user" } };
        /// <summary>Uses left per accessToken + "/" + functionId; a new one starts at TorlaVexStartUses.</summary>
        public readonly Dictionary<string, int> TorlaVexUses = new Dictionary<string, int>();
        public int TorlaVexStartUses = 3;
        /// <summary>Orders created or recorded (QR trades, vendor trades, recorded and 360 orders).</summary>
        public readonly List<string> TorlaVexOrders = new List<string>();
        /// <summary>The last request body per path, for tests to read.</summary>
        public readonly Dictionary<string, string> TorlaVexLastBody = new Dictionary<string, string>();
        private readonly HashSet<string> evritraSynced = new HashSet<string>();
        private int tvOrderNo;

        private static readonly string[][] TorlaVexPlans =
        {
            // functionId, buyCount (plan length: 1, 3 or 12 months, 13 forever, 7 a week), price, discount (a multiplier), subject, recommended
            new[] { "0610", "1", "29.9", "1", "月度会员增值服务", "false" },
            new[] { "0611", "3", "79", "0.8", "季度会员增值服务", "false" },
            new[] { "0612", "12", "199", "0.6", "年度会员增值服务", "true" },
            new[] { "0613", "13", "399", "1", "永久会员增值服务", "false" },
            new[] { "0614", "7", "9.9", "1", "周会员增值服务", "false" },
        };

        partial void RegisterTorlaVex()
        {
            TvRoute("/appPay/api/user/info/threePartiesLogin", req =>
            {
                var platform = Field(req.BodyText, "loginPlatform");
                var id = platform == "ALI" ? Field(req.BodyText, "aliUserId") : Field(req.BodyText, "openId");
                if (string.IsNullOrEmpty(id) || string.IsNullOrEmpty(Field(req.BodyText, "sign")))
                {
                    return TvFail("no id");
                }
                var userId = "tv-" + platform + "-" + id;
                return TvAccount(userId, "token-" + userId);
            });
            TvRoute("/appPay/api/user/info/reduceUseNumber", req =>
            {
                var token = Field(req.BodyText, "accessToken");
                var functionId = Field(req.BodyText, "functionId");
                if (token == null || !token.StartsWith("token-") || string.IsNullOrEmpty(functionId))
                {
                    return TvFail("invalid token");
                }
                lock (TorlaVexUses)
                {
                    var key = token + "/" + functionId;
                    if (!TorlaVexUses.TryGetValue(key, out var left))
                    {
                        left = TorlaVexStartUses;
                    }
                    if (left <= 0)
                    {
                        return TvFail("no uses left");
                    }
                    TorlaVexUses[key] = left - 1;
                }
                return TvAccount(token.Substring("token-".Length), token);
            });
            TvRoute("/appPay/api/pay/price/getPrice", req =>
            {
                var ids = Regex.Match(req.BodyText, "\"functionIds\"\\s*:\\s*\\[([^\\]]*)\\]");
                if (!ids.Success)
                {
                    return TvFail("no functionIds");
                }
                var items = new List<string>();
                foreach (Match m in Regex.Matches(ids.Groups[1].Value, "\"([^\"]*)\""))
                {
                    foreach (var p in TorlaVexPlans)
                    {
                        if (p[0] == m.Groups[1].Value)
                        {
                            items.Add("{\"purchasingType\":\"subscribe\",\"functionId\":\"" + p[0] + "\",\"buyCount\":" + p[1] + ",\"price\":" + p[2]
                                + ",\"subject\":\"" + p[4] + "\",\"discount\":" + p[3] + ",\"recommended\":" + p[5] + "}");
                        }
                    }
                }
                return TvOk("[" + string.Join(",", items) + "]");
            });
            Func<Request, Reply> qrCode = req =>
            {
                if (string.IsNullOrEmpty(Field(req.BodyText, "userId")) || string.IsNullOrEmpty(Field(req.BodyText, "sign")))
                {
                    return TvFail("no user");
                }
                var tradeNo = TvNewOrder("TV");
                return req.Path.Contains("/weixin/")
                    ? TvOk("{\"outTradeId\":\"" + tradeNo + "\",\"code_url\":\"" + BaseUrl + "/qr/wx/" + tradeNo + "\",\"trade_type\":\"NATIVE\",\"prepay_id\":\"wx" + tradeNo + "\"}")
                    : TvOk("{\"out_trade_no\":\"" + tradeNo + "\",\"qr_code\":\"" + BaseUrl + "/qr/ali/" + tradeNo + "\"}");
            };
            TvRoute("/appPay/api/weixin/order/getQrCode", qrCode);
            TvRoute("/appPay/api/alipay/order/getQrCode", qrCode);
            Func<Request, Reply> passCheck = req => string.IsNullOrEmpty(Field(req.BodyText, "out_trade_no"))
                ? TvFail("no trade")
                : Reply.Json("{\"succ\":true,\"statusCode\":200,\"msg\":\"STUBSIGN" + Field(req.BodyText, "out_trade_no") + "\",\"time\":" + TvNow() + "}");
            TvRoute("/appPay/api/weixin/common/getPassCheck", passCheck);
            TvRoute("/appPay/api/alipay/common/getPassCheck", passCheck);
            TvRoute("/appPay/api/evritra/order/trade", req =>
            {
                if (string.IsNullOrEmpty(Field(req.BodyText, "userId")) || string.IsNullOrEmpty(Field(req.BodyText, "partnerOrder")))
                {
                    return TvFail("no user");
                }
                var tradeNo = TvNewOrder("EV");
                return TvOk("{\"tradeNo\":\"" + tradeNo + "\",\"tradeUrl\":\"" + BaseUrl + "/cashier/" + tradeNo + "\"}");
            });
            TvRoute("/appPay/api/evritra/order/uploadOrder", req =>
            {
                var order = Field(req.BodyText, "partnerOrder");
                if (string.IsNullOrEmpty(Field(req.BodyText, "userId")) || string.IsNullOrEmpty(order))
                {
                    return TvFail("no user");
                }
                lock (TorlaVexOrders)
                {
                    TorlaVexOrders.Add(order);
                }
                return TvOk("{\"tradeNo\":\"" + TvEsc(order) + "\",\"tradeUrl\":null}");
            });
            TvRoute("/appPay/api/joint360/order/uploadOrder", req =>
            {
                var order = Field(req.BodyText, "outTradeNo");
                double.TryParse(Field(req.BodyText, "totalAmount"), NumberStyles.Float, CultureInfo.InvariantCulture, out var amount);
                if (string.IsNullOrEmpty(Field(req.BodyText, "userId")) || string.IsNullOrEmpty(order) || amount <= 0)
                {
                    return TvFail("invalid order");
                }
                lock (TorlaVexOrders)
                {
                    TorlaVexOrders.Add(order);
                }
                return TvOk("null");
            });
            TvRoute("/appPay/api/user/info/evritraVipSyncCondition", req =>
            {
                var token = Field(req.BodyText, "accessToken");
                if (string.IsNullOrEmpty(token))
                {
                    return TvFail("no token");
                }
                lock (evritraSynced)
                {
                    return TvOk("{\"isSync\":" + (evritraSynced.Contains(token) ? "true" : "false") + "}");
                }
            });
            TvRoute("/appPay/api/user/info/evritraVipSync", req =>
            {
                var token = Field(req.BodyText, "accessToken");
                if (string.IsNullOrEmpty(token) || string.IsNullOrEmpty(Field(req.BodyText, "evritraId")))
                {
                    return TvFail("同步失败");
                }
                lock (evritraSynced)
                {
                    evritraSynced.Add(token);
                }
                return Reply.Json("{\"succ\":true,\"statusCode\":200,\"msg\":\"同步成功\",\"data\":null,\"time\":" + TvNow() + "}");
            });
            TvRoute("/appOther/api/oss/secretKey", req =>
            {
                var ossKey = Field(req.BodyText, "ossKey");
                return string.IsNullOrEmpty(ossKey) ? TvFail("no key") : TvOk("{\"ossSecret\":\"secret-of-" + TvEsc(ossKey) + "\"}");
            });
            TvRoute("/account/api/wx/officialAccount/ticket", req =>
            {
                var scene = Field(req.BodyText, "sceneStr");
                return string.IsNullOrEmpty(scene) ? TvFail("no scene") : TvOk("\"ticket-" + TvEsc(scene) + "\"");
            });
            TvRoute("/account/api/wx/officialAccount/scanStatus", req =>
            {
                var scene = Field(req.BodyText, "sceneStr");
                if (string.IsNullOrEmpty(scene))
                {
                    return TvFail("no scene");
                }
                bool scanned;
                lock (TorlaVexScannedScenes)
                {
                    scanned = TorlaVexScannedScenes.Contains(scene);
                }
                var userId = "tv-WXOA-" + scene;
                return TvOk(scanned ? "{\"userId\":\"" + TvEsc(userId) + "\",\"openId\":\"oa-" + TvEsc(scene) + "\",\"accessToken\":\"token-" + TvEsc(userId) + "\"}" : "null");
            });
            TvRoute("/cloud-intermodal-core/api/v1/oauth/token", req =>
            {
                var token = req.Headers["token"];
                string id = null;
                lock (EvritraTokens)
                {
                    if (token == null || string.IsNullOrEmpty(Field(req.BodyText, "sign")) || !EvritraTokens.TryGetValue(token, out id))
                    {
                        return Reply.Json("{\"code\":\"2001\",\"data\":null,\"message\":\"invalid token\"}");
                    }
                }
                return Reply.Json("{\"code\":\"0000\",\"data\":\"" + TvEsc(id) + "\",\"message\":\"success\"}");
            });
            TvRoute("/cloud-intermodal-core/api/v1/pay/query/trade", req =>
            {
                var tradeNo = Field(req.BodyText, "tradeNo");
                if (string.IsNullOrEmpty(tradeNo) || string.IsNullOrEmpty(Field(req.BodyText, "sign")))
                {
                    return Reply.Json("{\"code\":\"2001\",\"message\":\"sign error\",\"data\":null}");
                }
                return Reply.Json("{\"code\":\"0000\",\"message\":\"success\",\"data\":{\"tradeNo\":\"" + TvEsc(tradeNo) + "\",\"payStatus\":" + (TvPaid(tradeNo) ? 1 : 0) + "}}");
            });
            // Only out_trade_no is read and the request's sign, appid and mch_id are not checked,
            // unlike WeChat Pay's order query, which verifies the signature and also accepts
            // transaction_id in place of out_trade_no.
            TvRoute("/pay/orderquery", req =>
            {
                var tradeNo = Regex.Match(req.BodyText, "<out_trade_no>([^<]*)</out_trade_no>").Groups[1].Value;
                var state = tradeNo == "" ? "CLOSED" : TvPaid(tradeNo) ? "SUCCESS" : "NOTPAY";
                return Reply.Xml("<xml><return_code>SUCCESS</return_code><result_code>SUCCESS</result_code><out_trade_no>" + tradeNo + "</out_trade_no><trade_state>" + state + "</trade_state></xml>");
            });
            TvRoute("/gateway.do", req =>
            {
                // Only the query string is read, sign only has to be non-empty and the method
                // parameter is ignored, so every call answers as a trade query, unlike the Alipay
                // gateway, which verifies the RSA signature and dispatches on method.
                var tradeNo = Field(req.Query["biz_content"] ?? "", "out_trade_no");
                if (string.IsNullOrEmpty(tradeNo) || string.IsNullOrEmpty(req.Query["sign"]))
                {
                    return Reply.Json("{\"alipay_trade_query_response\":{\"code\":\"40004\",\"msg\":\"Business Failed\",\"sub_code\":\"ACQ.TRADE_NOT_EXIST\"}}");
                }
                return Reply.Json("{\"alipay_trade_query_response\":{\"code\":\"10000\",\"msg\":\"Success\",\"out_trade_no\":\"" + TvEsc(tradeNo) + "\",\"trade_status\":\"" + (TvPaid(tradeNo) ? "TRADE_SUCCESS" : "WAIT_BUYER_PAY") + "\"}}");
            });
        }

        private void TvRoute(string path, Func<Request, Reply> handler)
        {
            Route(path, req =>
            {
                lock (TorlaVexLastBody)
                {
                    TorlaVexLastBody[path] = req.BodyText;
                }
                return handler(req);
            });
        }

        private bool TvPaid(string tradeNo)
        {
            lock (TorlaVexPaidOrders)
            {
                return TorlaVexPaidOrders.Contains(tradeNo);
            }
        }

        private string TvNewOrder(string prefix)
        {
            var no = prefix + DateTime.Now.ToString("yyyyMMdd") + System.Threading.Interlocked.Increment(ref tvOrderNo).ToString("D6");
            lock (TorlaVexOrders)
            {
                TorlaVexOrders.Add(no);
            }
            return no;
        }

        /// <summary>The account reply: VIP only when test code put the user into TorlaVexPaidUsers.</summary>
        private Reply TvAccount(string userId, string accessToken)
        {
            bool vip;
            lock (TorlaVexPaidUsers)
            {
                vip = TorlaVexPaidUsers.Contains(userId);
            }
            var functions = new List<string>();
            lock (TorlaVexUses)
            {
                foreach (var item in TorlaVexUses)
                {
                    if (item.Key.StartsWith(accessToken + "/"))
                    {
                        functions.Add("{\"purchaseType\":\"times\",\"timeExpired\":null,\"useNumber\":" + item.Value + ",\"functionId\":\"" + TvEsc(item.Key.Substring(accessToken.Length + 1)) + "\",\"timeStart\":null}");
                    }
                }
            }
            return TvOk("{\"timeExpire\":\"" + (vip ? DateTime.Now.AddDays(30).ToString("yyyy-MM-dd HH:mm:ss") : "") + "\",\"timeStart\":\"\",\"mobile\":null,\"isR\":" + (vip ? "true" : "false")
                + ",\"accessToken\":\"" + TvEsc(accessToken) + "\",\"userId\":\"" + TvEsc(userId) + "\",\"isSync\":false,\"createDate\":\"" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")
                + "\",\"functions\":[" + string.Join(",", functions) + "]}");
        }

        private static Reply TvOk(string data) => Reply.Json("{\"succ\":true,\"statusCode\":200,\"msg\":\"ok\",\"data\":" + data + ",\"time\":" + TvNow() + "}");

        private static Reply TvFail(string msg) => Reply.Json("{\"succ\":false,\"statusCode\":400,\"msg\":\"" + TvEsc(msg) + "\",\"data\":null,\"time\":" + TvNow() + "}");

        private static long TvNow() => (long)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalMilliseconds;

        private static string TvEsc(string s)
        {
            var sb = new StringBuilder();
            foreach (var c in s ?? "")
            {
                sb.Append(c == '"' || c == '\\' ? "\\" + c : c < ' ' ? "\\u" + ((int)c).ToString("x4") : c.ToString());
            }
            return sb.ToString();
        }
    }
}
