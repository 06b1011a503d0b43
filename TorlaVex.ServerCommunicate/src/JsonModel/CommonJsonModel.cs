/*
 * Builds signed request bodies for the account and payment server. The constructor gives every
 * instance a fresh noncestr and timestamp, then a sign derived from those two plus a salt. The
 * static factory methods only add the fields each call needs on top of that. The payment factories
 * fill both the WeChat-named and the Alipay-named fields from the same price and subject, so one
 * body carries both channels' fields. platformType, packageName and head are computed on each read
 * rather than stored.
 */
using Newtonsoft.Json;
using System;
using System.Security.Cryptography;
using System.Text;

namespace TorlaVex.ServerCommunicate.JsonModel
{
    /// <summary>
    /// 公共Json数据Model
    /// </summary>
    internal class CommonJsonModel
    {
        /// <summary>
        /// Set only by GetPriceItemModel; every other factory leaves it null.
        /// </summary>
        public string[] functionIds { get; set; }
        public string userId { get; set; }
        /// <summary>
        /// 账号ID
        /// </summary>
        public string app_id { get; set; }
        public string appid { get; set; }
        /// <summary>
        /// 总价
        /// </summary>
        public string total_fee { get; set; }
        /// <summary>
        /// 支付宝金额
        /// </summary>
        public string total_amount { get; set; }
        /// <summary>
        /// 标题
        /// </summary>
        public string body { get; set; }
        /// <summary>
        /// IP
        /// </summary>
        public string spbill_create_ip { get; set; }
        /// <summary>
        /// 主标题
        /// </summary>
        public string subject { get; set; }
        /// <summary>
        /// 字节，备注，附属说明
        /// </summary>
        public string attach { get; set; }
        /// <summary>
        /// 订单类型
        /// </summary>
        public int vipType { get; set; }
        /// <summary>
        /// 操作系统类型
        /// </summary>
        public string platformType => "windows";
        /// <summary>
        /// Items of the nested CommonJsonModel.Function type, not CommonModel.Function; filled only
        /// by GetPayQRCodeModelFunction.
        /// </summary>
        public Function[] functions { get; set; }
        public class Function
        {
            public string functionId { get; set; }
            /// <summary>
            /// buyCount and price are strings here, while PrivilegeBaseJsonModel holds them as int
            /// and double.
            /// </summary>
            public string buyCount { get; set; }
            public string price { get; set; }
            /// <summary>
            /// Defaults to "times", so a new item has a purchase type even when none is assigned.
            /// </summary>
            public string purchasingType { get; set; } = "times";
        }
        /// <summary>
        /// 支付宝用户ID
        /// </summary>
        public string aliUserId { get; set; }
        /// <summary>
        /// 登录渠道
        /// </summary>
        public string loginPlatform { get; set; }
        /// <summary>
        /// 签名
        /// </summary>
        public string sign { get; set; }


        /// <summary>
        /// 令牌
        /// </summary>
        public string accessToken { get; set; }

        /// <summary>
        /// 包名
        /// </summary>
        public string packageName => ServerCommunicateManager.Camory_AUTH_PackageName;
        /// <summary>
        /// 时间戳
        /// </summary>
        public string timestamp { get; set; }
        /// <summary>
        /// 随机值
        /// </summary>
        public string noncestr { get; set; }
        /// <summary>
        /// Open值，一般是ALlId
        /// </summary>
        public string openId { get; set; }
        /// <summary>
        /// App信息
        /// </summary>
        public Head head => new Head() { packagename = ServerCommunicateManager.Camory_AUTH_PackageName, flavorName = "windows", versioncode = ServerCommunicateManager.VersionCode };
        /// <summary>
        /// head returns a new instance of this on every read, with versioncode and packagename read
        /// from ServerCommunicateManager at that moment and flavorName fixed to "windows".
        /// </summary>
        public class Head
        {
            public string versioncode { get; set; }
            public string packagename { get; set; }
            public string flavorName { get; set; }
        }
        /// <summary>
        /// Builds "noncestr=…&amp;timestamp=…&amp;key=&lt;salt&gt;", hashes it with
        /// GetMD5WithString and uppercases the 32 hex digits. Only nonce, timestamp and salt are
        /// hashed, so fields set after construction leave sign as it was. If noncestr or timestamp
        /// is reassigned, sign must be recomputed with this method and stored again.
        /// </summary>
        public string GetSign()
        {
            var SignStr = $"noncestr={noncestr}&timestamp={timestamp}&key={ServerCommunicateManager.Camory_AUTH_Salt}";
            SignStr = GetMD5WithString(SignStr).ToUpper();
            return SignStr;
        }
        /// <summary>
        /// Returns the MD5 of the UTF-8 bytes as lowercase hex. Convert.ToString(b, 16) drops
        /// leading zeros, so each byte is padded to two digits: 0x0A gives "a", then "0a". Sixteen
        /// bytes give 32 characters.
        /// </summary>
        public string GetMD5WithString(string source)
        {
            MD5 md5Hash = new MD5CryptoServiceProvider();//创建一个md5Hash值
            byte[] bytes = Encoding.UTF8.GetBytes(source);//将参数字符串转化为字节数组
            byte[] b = md5Hash.ComputeHash(bytes, 0, bytes.Length); //计算字节数组的Hash
            // Clear releases the hash object's resources; the digest is already held in b.
            md5Hash.Clear();
            string result = "";
            for (int i = 0; i < b.Length; i++)
            {
                result += Convert.ToString(b[i], 16).PadLeft(2, '0');
            }
            result = result.PadLeft(32, '0');
            return result;
        }
        /// <summary>
        /// Returns whole seconds from 1970-01-01 to DateTime.UtcNow as a decimal string.
        /// Convert.ToInt64 rounds the fractional seconds to the nearest whole second.
        /// </summary>
        public string GetTimeStamp()
        {
            return (Convert.ToInt64((DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, 0)).TotalSeconds)).ToString();//时间戳          
        }
        public string GetNoncestr()
        {
            // A Guid's default string is 36 characters including four hyphens. Removing them
            // leaves exactly 32 hex digits, so Substring(0, 32) keeps all of them.
            return Guid.NewGuid().ToString().Replace("-", "").Substring(0, 32);
        }

        /// <summary>
        /// Order matters: GetSign reads noncestr and timestamp, so both are set before sign is
        /// computed. Swapping the lines would hash a string without them.
        /// </summary>
        public CommonJsonModel()
        {
            noncestr = GetNoncestr();//生成随机字符串
            timestamp = GetTimeStamp();//生成时间戳
            sign = GetSign();//生成签名
        }
        /// <summary>
        /// 获取付款二维码适用的实体类
        /// </summary>
        /// <param name="CamoryUserID">Camory账户ID</param>
        /// <param name="Price">价格</param>
        /// <param name="Subject">子标题</param>
        /// <param name="vipType">订单类型</param>
        /// <returns></returns>
        public static CommonJsonModel GetPayQRCodeModel(string CamoryUserID, string Price, string Subject, int vipType)
        {
            // The constructor has already set nonce, timestamp and sign, and the fields assigned
            // below do not change sign.
            CommonJsonModel result = new CommonJsonModel();
            // Both the WeChat-named appid and the Alipay-named app_id are filled, so the body
            // carries both channels' identifiers.
            result.appid = ServerCommunicateManager.WeChatPay_APPID_Pay;
            result.app_id = ServerCommunicateManager.ALILogin_WebURL_Arg_APPID;
            result.vipType = vipType;
            result.userId = CamoryUserID;
            // Price is copied unchanged into total_fee here and into total_amount below; no unit
            // conversion happens in this method.
            result.total_fee = Price;
            result.subject = Subject;
            // body and subject both receive the same Subject text.
            result.body = Subject;
            result.total_amount = Price;
            result.spbill_create_ip = "192.168.11.84";
            return result;
        }

        /// <summary>
        /// 获取使用次数适用的实体类
        /// </summary>
        /// <param name="token">令牌</param>
        /// <returns></returns>
        public static CommonJsonModel GetUseCountModel(string token)
        {
            // Only accessToken is added on top of the constructor's nonce, timestamp and sign.
            CommonJsonModel result = new CommonJsonModel();
            result.accessToken = token;
            return result;
        }

        /// <summary>
        /// 获取付款二维码所需实体类
        /// </summary>
        /// <param name="functionId">函数ID</param>
        /// <param name="camoryUserID">Camory用户ID</param>
        /// <param name="price">价格</param>
        /// <param name="subject">子标题</param>
        /// <param name="viptype">会员类型</param>
        /// <returns></returns>
        public static CommonJsonModel GetPayQRCodeModelFunction(string functionId, string camoryUserID, string price, string subject, int viptype)
        {
            // Reuses GetPayQRCodeModel, then attaches exactly one item priced at the order total.
            // For example, price "30" gives total_fee "30", total_amount "30" and one item with
            // price "30" and buyCount "1".
            CommonJsonModel result = GetPayQRCodeModel(camoryUserID, price, subject, viptype);
            result.functions = new CommonJsonModel.Function[]
            {
                new CommonJsonModel.Function()
                {
                    buyCount="1",
                    price=price,
                    functionId=functionId,
                    purchasingType="times"
                }
            };
            return result;
        }

        /// <summary>
        /// 获取权益所需实体类
        /// </summary>
        /// <param name="priceIds">权益Id</param>
        /// <returns></returns>
        public static CommonJsonModel GetPriceItemModel(string[] priceIds)
        {
            // The object initializer runs after the constructor, so functionIds is assigned after
            // sign is computed; sign does not include it anyway.
            CommonJsonModel result = new CommonJsonModel()
            {
                functionIds = priceIds
            };
            return result;
        }

        /// <summary>
        /// 获取令牌登录所需实体类
        /// </summary>
        /// <param name="token">令牌</param>
        /// <returns></returns>
        public static CommonJsonModel GetUserTokenLoginModel(string token)
        {
            // Produces the same fields as GetUseCountModel: a fresh signed body plus accessToken.
            CommonJsonModel result = new CommonJsonModel()
            {
                accessToken = token
            };
            return result;
        }

        /// <summary>
        /// 获取联想渠道用户信息所需实体类
        /// </summary>
        /// <param name="evritraId">联想渠道用户Id</param>
        /// <returns></returns>
        public static CommonJsonModel GetEvritraUserInfoModel(string evritraId)
        {
            // loginPlatform tags the channel the ID belongs to: "LX" here, and "ALI", "Device" and
            // "WX" in the methods below. The ID goes into openId in every case except the Alipay
            // lookup.
            CommonJsonModel result = new CommonJsonModel()
            {
                openId = evritraId,
                loginPlatform = "LX"
            };
            return result;
        }
        /// <summary>
        /// 获取支付宝渠道用户信息所需实体类
        /// </summary>
        /// <param name="aliUserID">支付宝渠道用户Id</param>
        /// <returns></returns>
        public static CommonJsonModel GetALIUserInfoModel(string aliUserID)
        {
            // Unlike the other channel lookups, the ID goes into aliUserId and openId stays null.
            CommonJsonModel result = new CommonJsonModel();
            result.aliUserId = aliUserID;
            result.loginPlatform = "ALI";
            return result;
        }

        /// <summary>
        /// 获取3600渠道用户信息所需实体类
        /// </summary>
        /// <param name="deviceId">3600渠道查询Id</param>
        /// <returns></returns>
        public static CommonJsonModel GetDeviceUserInfoModel(string deviceId)
        {
            // The device ID travels in openId, tagged with loginPlatform "Device".
            CommonJsonModel result = new CommonJsonModel();
            result.openId = deviceId;
            result.loginPlatform = "Device";
            return result;
        }

        /// <summary>
        /// 获取微信渠道用户信息所需实体类
        /// </summary>
        /// <param name="weChatUserID">微信渠道用户Id</param>
        /// <returns></returns>
        public static CommonJsonModel GetWechatUserInfoModel(string weChatUserID)
        {
            // The WeChat user ID travels in openId, tagged with loginPlatform "WX".
            CommonJsonModel result = new CommonJsonModel();
            result.openId = weChatUserID;
            result.loginPlatform = "WX";
            return result;
        }
    }
}
