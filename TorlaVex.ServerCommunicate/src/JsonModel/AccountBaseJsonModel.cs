/*
 * Account data in the form the server sends it. Expiry, start and creation dates all arrive as
 * strings rather than DateTime, so any parsing to dates happens outside this type. The functions
 * list holds AccountBaseJsonFunctionModel entries and stays null if the field is absent from the
 * JSON.
 */
using TorlaVex.ServerCommunicate.CommonModel;
using System.Collections.Generic;

namespace TorlaVex.ServerCommunicate.JsonModel
{
    public class AccountBaseJsonModel
    {
        /// <summary>
        /// 过期时间
        /// </summary>
        public string timeExpire { get; set; }
        /// <summary>
        /// 添加时间
        /// </summary>
        public string timeStart { get; set; }
        /// <summary>
        /// 手机号
        /// </summary>
        public string mobile { get; set; }
        /// <summary>
        /// 已废弃
        /// </summary>
        public bool isR { get; set; }
        /// <summary>
        /// 令牌
        /// </summary>
        public string accessToken { get; set; }
        /// <summary>
        /// 用户id
        /// </summary>
        public string userId { get; set; }
        /// <summary>
        /// 已放弃
        /// </summary>
        public bool isSync { get; set; }
        /// <summary>
        /// 注册时间
        /// </summary>
        public string createDate { get; set; }
        /// <summary>
        /// 功能
        /// </summary>
        public List<AccountBaseJsonFunctionModel> functions { get; set; }

    }
}
