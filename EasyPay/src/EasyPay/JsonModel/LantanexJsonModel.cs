/*
 * Request and reply shapes for the subscription service. LantanexJsonModel is one request body
 * shared by several calls: each static factory fills only the fields its call uses, while the
 * constructor always stamps a fresh nonce, a seconds timestamp and a signature over those two. The
 * other classes mirror replies, each wrapping a succ flag, status code, time and a data payload of
 * price items, a QR purchase, user details or orders. WechatLoginJsonModel mirrors a token reply.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

namespace EasyPay.JsonModel
{
    public class LantanexJsonModel
    {
        /// <summary>
        /// Set only by GetPriceItemModel, and carries the IDs of the price items being requested.
        /// </summary>
        public string[] functionIds
        {
            get;
            set;
        }

        public string userId
        {
            get;
            set;
        }
        /// <summary>
        /// app_id and appid are separate keys, and GetPayQRCodeModel fills them with two different
        /// app identifiers.
        /// </summary>
        public string app_id
        {
            get;
            set;
        }
        public string appid
        {
            get;
            set;
        }
        /// <summary>
        /// GetPayQRCodeModel puts the same price text here and in total_amount.
        /// </summary>
        public string total_fee {
            get;
            set;
        }

        public string total_amount {
            get;
            set;
        }

        public string body
        {
            get;set;
        }
        public string spbill_create_ip
        {
            get;
            set;
        }
        public string subject {
            get;
            set;
        }
        public string attach
        {
            get;
            set;
        }
        public int vipType {
            get;
            set;
        }
        /// <summary>
        /// Computed read-only values such as this one, packageName and head are still written by a
        /// serializer that emits public getters. Every request therefore carries them without
        /// callers setting them.
        /// </summary>
        public string platformType {
            get { return "windows"; } 
        }
        public string aliUserId {
            get;
            set;
        }
        public string loginPlatform {
            get;
            set;
        }
        /// <summary>
        /// Filled by the constructor from noncestr and timestamp only. If either is reassigned
        /// later, this value goes stale unless GetSign is called again and its result stored.
        /// </summary>
        public string sign
        {
            get;
            set;
        }
        public string accessToken
        {
            get;
            set;
        }

        public string packageName {
            get { return AccountConfig.Lantanex_AUTH_PackageName; }
        }

        public string timestamp {
            get;
            set;
        }

        public string noncestr {
            get;
            set;
        }
        public string openId {
            get;
            set;
        }

        /// <summary>
        /// Built anew from AccountConfig on every read, so it always reflects the current package
        /// name and version code.
        /// </summary>
        public Head head
        {
            get {
                return new Head {
                    versioncode= AccountConfig.Lantanex_AUTH_PackageVersionCode,
                    packagename= AccountConfig.Lantanex_AUTH_PackageName,
                    flavorName="windows"
                };
            }
        }

        public class Head
        {
            public string versioncode
            {
                get;
                set;
            }
            public string packagename
            {
                get;
                set;
            }
            public string flavorName
            {
                get;
                set;
            }
        }



        /// <summary>
        /// Price is copied into both total_fee and total_amount, and Subject into both subject and
        /// body, so callers pass each value once; the client IP is a fixed literal. For example,
        /// Price "30" and Subject "Month" give "30" for both amount fields and "Month" for subject
        /// and body.
        /// </summary>
        public static LantanexJsonModel GetPayQRCodeModel(string LantanexUserID,string Price,string Subject, int vipType)
        {
            return new LantanexJsonModel { appid = "YOUR_WECHAT_APP_ID", app_id = AccountConfig.ALILogin_WebURL_Arg_APPID, vipType= vipType, userId=LantanexUserID, total_fee=Price, subject=Subject,
              body=Subject, total_amount=Price, spbill_create_ip="192.168.11.84"
            };
        }

        public static LantanexJsonModel GetPriceItemModel(string[] priceIds)
        {
            return new LantanexJsonModel
            {
                functionIds=priceIds
            };
        }

        public static LantanexJsonModel GetUserTokenLoginModel(string token)
        {
            return new LantanexJsonModel
            {
                accessToken = token
            };
        }

        /// <summary>
        /// ALI and WX tag which platform the supplied user ID belongs to. GetWechatUserInfoModel
        /// sends its ID as openId with WX.
        /// </summary>
        public static LantanexJsonModel GetALIUserInfoModel(string aliUserID)
        {
            return new LantanexJsonModel
            {
                aliUserId=aliUserID,loginPlatform="ALI"
            };
        }

        public static LantanexJsonModel GetWechatUserInfoModel(string weChatUserID)
        {
            return new LantanexJsonModel
            {
                openId = weChatUserID,
                loginPlatform = "WX"
            };
        }


        /// <summary>
        /// The factories' object initializers run after this constructor, so the nonce, timestamp
        /// and signature exist before any other field is set. The signature does not cover those
        /// other fields.
        /// </summary>
        public LantanexJsonModel()
        {
           
            noncestr=GetNoncestr();
            timestamp=GetTimeStamp();
            sign = GetSign();

        }

        /// <summary>
        /// Joins nonce, timestamp and the AccountConfig salt in this order as query-style text,
        /// hashes it with MD5 and upper-cases the hex. Any change to the order or the casing
        /// changes the result.
        /// </summary>
        public string GetSign()
        {
            string sign= $"noncestr={noncestr}&timestamp={timestamp}&key={AccountConfig.Lantanex_AUTH_Salt}";
            sign=GetMD5WithString(sign).ToUpper();
            return sign;
        }


        /// <summary>
        /// Each of the 16 hash bytes becomes two lower-case hex digits. PadLeft(2,'0') keeps
        /// leading zeros, so byte 0x0A gives "0a" rather than "a", and the result has 32
        /// characters.
        /// </summary>
        public string GetMD5WithString(string source)
        {
            MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
            byte[] bytes_md5_in = Encoding.UTF8.GetBytes(source);
            byte[] bytes_md5_out = md5.ComputeHash(bytes_md5_in,0, bytes_md5_in.Length);
            md5.Clear();
            string result = string.Empty;
            for (int i = 0; i < bytes_md5_out.Length; i++)
            {
                result += Convert.ToString(bytes_md5_out[i], 16).PadLeft(2,'0');
            }
            result=result.PadLeft(32, '0');
            return result;
        }

        public string GetTimeStamp()
        {
            // Seconds from the epoch in this line to the current UTC clock reading.
            // Convert.ToInt64 rounds rather than truncates, so 90.7 seconds becomes "91".
            return Convert.ToInt64((DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, 0)).TotalSeconds).ToString();
        }

        public string GetNoncestr()
        {
            // A GUID's default text is 32 hex digits plus 4 hyphens. Removing the hyphens and
            // taking 32 characters leaves a random 32-digit hex nonce for each object.
            return Guid.NewGuid().ToString().Replace("-", "").Substring(0, 32);
        }

    }
    
   
    /// <summary>
    /// Price list reply, where data holds one entry per price item.
    /// </summary>
    public class LantanexWrapPrivilegeJsonModel
    {
        public bool succ
        {
            get;
            set;
        }
        public int statusCode
        {
            get;
            set;
        }
        /// <summary>
        /// 折扣信息
        /// </summary>
        public List<LantanexPrivilegeJsonModel> data
        {
            get;
            set;
        }
        public long time
        {
            get;
            set;
        }
    }

    /// <summary>
    /// One price item with its price, discount and buy count. recommended arrives as text, not as a
    /// bool.
    /// </summary>
    public class LantanexPrivilegeJsonModel
    {
        public string purchasingType
        {
            get;
            set;
        }
        public string functionId
        {
            get;
            set;
        }
        public int buyCount
        {
            get;
            set;
        }
        public double price
        {
            get;
            set;
        }
        public string subject
        {
            get;
            set;
        }
        public double discount
        {
            get;
            set;
        }
        public string recommended
        {
            get;
            set;
        }
    }

    /// <summary>
    /// Purchase reply, where data holds the out trade ID along with code_url and qr_code text for
    /// the payment.
    /// </summary>
    public class LantanexWrapPurchaseJsonModel
    {
        public bool succ
        {
            get;
            set;
        }
        public int statusCode
        {
            get;
            set;
        }
        /// <summary>
        /// 订单信息
        /// </summary>
        public LantanexPurchaseJsonModel data
        {
            get;
            set;
        }
        public long time
        {
            get;
            set;
        }
    }
    public class LantanexPurchaseJsonModel
    {
        public string outTradeId
        {
            get;
            set;
        }
        public string code_url
        {
            get;
            set;
        }
        public string qr_code
        {
            get;
            set;
        }
        public string trade_type
        {
            get;
            set;
        }
        public string prepay_id
        {
            get;
            set;
        }
    }



    public class UserInfoJsonModel {
        public string timeExpire
        {
            get;
            set;
        }
        public string timeStart
        {
            get;
            set;
        }
        public string mobile
        {
            get;
            set;
        }
        public bool isR
        {
            get;
            set;
        }
        public string accessToken
        {
            get;
            set;
        }
        public string userId
        {
            get;
            set;
        }
        public bool isSync
        {
            get;
            set;
        }
        public string createDate
        {
            get;
            set;
        }
        public string outTradeNo
        {
            get;
            set;
        }

        /// <summary>
        /// Each element is a string-to-string map, so each entry's keys come from the reply, not
        /// from this type.
        /// </summary>
        public List<Dictionary<string,string>> functions
        {
            get;
            set;
        }
    }
    /// <summary>
    /// User details reply, which carries msg, unlike the other reply wrappers.
    /// </summary>
    public class LantanexWrapUserInfoJsonModel
    {
        public bool succ
        {
            get;
            set;
        }
        public int statusCode
        {
            get;
            set;
        }
        public string msg
        {
            get;
            set;
        }
        /// <summary>
        /// 用户信息
        /// </summary>
        public UserInfoJsonModel data
        {
            get;
            set;
        }
        public long time
        {
            get;
            set;
        }
    }

    public class UserOrdersModel
    {
        public bool succ
        {
            get;
            set;
        }
        public int statusCode
        {
            get;
            set;
        }
        public List<OrderModel> data
        {
            get;
            set;
        }
        public long time
        {
            get;
            set;
        }
    }
    public class OrderModel {
        public int vipLength
        {
            get;
            set;
        }
        public string orderNo
        {
            get;
            set;
        }
        public float orderAmount
        {
            get;
            set;
        }
        public string subject
        {
            get;
            set;
        }
        public string datasource
        {
            get;
            set;
        }
        public string outTradeNo
        {
            get;
            set;
        }
        public string state
        {
            get;
            set;
        }
        public string createDate
        {
            get;
            set;
        }
    }


   /// <summary>
   /// Token reply with access and refresh tokens, the lifetime in expires_in, and the user's openid
   /// and unionid.
   /// </summary>
   public class WechatLoginJsonModel
    {
        public string access_token
        {
            get;
            set;
        }
        public int expires_in
        {
            get;
            set;
        }
        public string refresh_token
        {
            get;
            set;
        }
        public string openid
        {
            get;
            set;
        }
        public string scope
        {
            get;
            set;
        }
        public string unionid
        {
            get;
            set;
        }
    }


}
