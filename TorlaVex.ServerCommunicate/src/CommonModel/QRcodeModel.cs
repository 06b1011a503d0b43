/*
 * Tracks one QR payment order and refreshes its status by querying the channel it was created for.
 * The caller fills QRcode, TradeNo and CheckPass, then calls UpdateStatusAsync. That runs one
 * blocking query on the thread pool and writes the mapped result into TradeStatus, the only state
 * the queries change. WeChat and Alipay are queried with CheckPass; the vendor channel is queried
 * with TradeNo, and only when payWithoutLogin is set.
 */
using TorlaVex.Common.Enums;
using TorlaVex.ServerCommunicate.JsonModel.EvritraChannel;
using TorlaVex.ServerCommunicate.Utility;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RestSharp;
using System;
using System.Threading.Tasks;

namespace TorlaVex.ServerCommunicate.CommonModel
{
    /// <summary>
    /// TradeStatus starts as NotPay explicitly because Success has the value 0 and would otherwise
    /// be the default, which would report a new order as paid.
    /// </summary>
    public class QRcodeModel
    {
        /// <summary>
        /// 二维码
        /// </summary>
        public string QRcode { get;  set; }
        /// <summary>
        /// 订单号
        /// </summary>
        public string TradeNo { get;  set; }
        /// <summary>
        /// 查询检验密钥
        /// </summary>
        public string CheckPass { get;  set; }
        /// <summary>
        /// 交易状态
        /// </summary>
        public TradeStatus TradeStatus { get; private set; } =TradeStatus.NotPay;
        /// <summary>
        /// 价格
        /// </summary>
        public int Price { get; set; }
        /// <summary>
        /// 微信渠道查询链接
        /// </summary>
        public static string WCQueryTradeUrl = "https://api.mch.weixin.qq.com/pay/orderquery";
        /// <summary>
        /// 支付宝渠道查询链接
        /// </summary>
        public static string AliQueryTradeUrl = "https://openapi.alipay.com/gateway.do?";
        /// <summary>
        /// 联想渠道查询链接
        /// </summary>
        public static string EvritraQueryTradeUrl = "https://cloud-rest.lenovomm.com/cloud-intermodal-core/api/v1/pay/query/trade";
        /// <summary>
        /// RestClient
        /// </summary>
        RestClient restClient = null;
        /// <summary>
        /// Set only in the constructor. When false, UpdateStatusAsync does nothing for the vendor
        /// channel and TradeStatus keeps its last value.
        /// </summary>
        bool payWithoutLogin = false;
        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="category">账户类型</param>
        /// <param name="payWithoutLogin">是否无需登录购买</param>
        public QRcodeModel(AccountCategory category, bool payWithoutLogin)
        {
            this.category = category;
            this.payWithoutLogin = payWithoutLogin;
            // One RestClient per instance with no base URL; every request carries an absolute URL.
            restClient = new RestClient();
        }
        /// <summary>
        /// Selects which query UpdateStatusAsync runs. Categories other than the three handled
        /// there leave TradeStatus unchanged.
        /// </summary>
        AccountCategory category;
        /// <summary>
        /// 更新订单状态
        /// </summary>
        public Task UpdateStatusAsync()
        {
            // The queries are synchronous, so Task.Run keeps the caller's thread free. Any
            // exception, such as a failed parse, faults the returned Task instead of being thrown
            // here. Each call starts a new query, and overlapping calls all write TradeStatus.
            var task= Task.Run(() =>
            {
                if (category == AccountCategory.WeChat)
                    QueryWcTradeStatus(CheckPass);
                else if (category == AccountCategory.ALI)
                    QueryAliTradeStatus(CheckPass);
                else if (category == AccountCategory.Evritra)
                {
                    if(payWithoutLogin)
                    {
                        QueryEvritraTradeStatus(TradeNo);
                    }
                    
                }

            });
            return task;
        }

        /// <summary>
        /// 查询微信渠道订单状态
        /// </summary>
        /// <param name="checkPass">查询检验密钥</param>
        private void QueryWcTradeStatus(string checkPass)
        {
            RestRequest request = new RestRequest(WCQueryTradeUrl);
            // CheckPass is sent verbatim as the text/xml request body, so it must already be the
            // complete query document.
            request.AddParameter("text/xml", checkPass, ParameterType.RequestBody);
            // RestSharp deserializes the reply into TradeMsg. Only trade_state is read, and a null
            // Data throws inside the task.
            var response = restClient.Post<TradeMsg>(request);
            // "USERPAYING" keeps NotPay. Any state not listed, such as "CLOSED" or "REFUND",
            // becomes Closed.
            switch (response.Data.trade_state)
            {
                case "SUCCESS":
                    TradeStatus =TradeStatus.Success; break;
                case "NOTPAY":
                case "USERPAYING":
                case "ACCEPT":
                    TradeStatus =TradeStatus.NotPay; break;
                default:
                    TradeStatus =TradeStatus.Closed; break;

            }
        }

        /// <summary>
        /// 查询支付宝订单状态
        /// </summary>
        /// <param name="checkPass">查询检验密钥</param>
        private void QueryAliTradeStatus(string checkPass)
        {
            // CheckPass is appended to the gateway URL as its query string, so it must already
            // hold the full parameter set.
            RestRequest request = new RestRequest(AliQueryTradeUrl + checkPass);
            var response =restClient.Post(request);
            // JObject.Parse throws on content that is not a JSON object, which faults the task.
            var json = JObject.Parse(response.Content);
            // The ?. makes a missing response node yield null rather than throw.
            var tradeState = (string)json["alipay_trade_query_response"]?["trade_status"];
            // default shares the Closed branch, so TRADE_FINISHED and any unknown status count as
            // Closed. Only TRADE_SUCCESS gives Success, and WAIT_BUYER_PAY or a missing status
            // gives NotPay.
            switch (tradeState)
            {
                case "TRADE_SUCCESS":
                    TradeStatus =TradeStatus.Success;
                    break;
                case "TRADE_CLOSED":
                case "TRADE_FINISHED":
                default:
                    TradeStatus = TradeStatus.Closed;
                    break; 
                case "WAIT_BUYER_PAY":
                case null:
                    TradeStatus =TradeStatus.NotPay;
                    break;
            }
            return;
        }

        /// <summary>
        /// 查询联想渠道订单状态
        /// </summary>
        /// <param name="tradeNo">调查订单号</param>
        private void QueryEvritraTradeStatus(string tradeNo)
        {
            RestRequest request = new RestRequest(EvritraQueryTradeUrl);
            // Supplies mchId, appId, nonce, timestamp, version and signType; its sign is still
            // null at this point.
            LoginBaseJsonModel login = new LoginBaseJsonModel();
            // Round-tripping through JSON turns the object's properties into a key-sorted string
            // dictionary. That dictionary is what the signer receives, and it already holds a null
            // sign entry.
            var paras = JsonConvert.DeserializeObject<System.Collections.Generic.SortedDictionary<string, string>>(JsonConvert.SerializeObject(login));
            // Add throws on a duplicate key; tradeNo is not a LoginBaseJsonModel property, so the
            // key is new.
            paras.Add("tradeNo", tradeNo);
            // The indexer overwrites the existing sign entry instead of adding a second one.
            paras["sign"] = SignGen.CreateRequestMySign(paras);
            request.AddJsonBody(paras);
            var response = restClient.Post(request);
            var json = JObject.Parse(response.Content);
            // Any other message, or a missing one, leaves TradeStatus unchanged, so this path
            // never sets Closed.
            if ("success".Equals((string)json["message"], StringComparison.OrdinalIgnoreCase))
            {
                // payStatus 1 gives Success; any other value, such as 0, gives NotPay. A missing
                // data or payStatus throws inside the task.
                bool ispayed = (int)json["data"]["payStatus"] == 1;
                TradeStatus = ispayed ? TradeStatus.Success : TradeStatus.NotPay;
            }
        }
    }
    /// <summary>
    /// 微信渠道交易信息
    /// </summary>
    public class TradeMsg
    {
        /// <summary>
        /// The only field read from the WeChat reply; it stays null if absent.
        /// </summary>
        public string trade_state { get; set; }
    }

    /// <summary>
    /// 支付宝渠道交易信息
    /// </summary>
    public class TradeMsgAli
    {
        public Alipay_trade_query_response alipay_trade_query_response { get; set; }
        public class Alipay_trade_query_response
        {
            public string code { get; set; }
        }
    }

    /// <summary>
    /// 交易状态
    /// </summary>
    public enum TradeStatus
    {
        /// <summary>
        /// 成功
        /// </summary>
        Success=0,
        /// <summary>
        /// 没付款
        /// </summary>
        NotPay=1,
        /// <summary>
        /// 已关闭
        /// </summary>
        Closed=2
    }


}
