/*
 * Client-side view of an account. Its setters are internal, so only this assembly fills an
 * AccountModel and code elsewhere only reads it. Expired is a non-nullable DateTime. Each
 * Function's DateExpired and TimeStart are nullable, so a function entry may lack either date.
 * Function here is a separate type from the nested CommonJsonModel.Function used in request
 * bodies.
 */
using TorlaVex.Common.Enums;
using System;

namespace TorlaVex.ServerCommunicate.CommonModel
{
    /// <summary>
    /// 账户对象
    /// </summary>
    public class AccountModel
    {
        /// <summary>
        /// 登录ID
        /// </summary>
        public string LoginId { get; internal set; }

        /// <summary>
        /// 账户ID
        /// </summary>
        public string Id { get; internal set; }

        /// <summary>
        /// 是否是VIP
        /// </summary>
        public bool IsVip { get; internal set; }

        /// <summary>
        /// 过期时间
        /// </summary>
        public DateTime Expired { get; internal set; }

        /// <summary>
        /// 令牌
        /// </summary>
        public string Token { get; internal set; }

        /// <summary>
        /// 大师会员表
        /// </summary>
        public Function[] Functions { get; internal set; }
    }
    public class Function
    {
        /// <summary>
        /// 购买类型
        /// </summary>
        public string PurchaseType { get; set; }//购买类型
        public DateTime? DateExpired { get; set; }
        public int UseNumber { get; set; }
        /// <summary>
        /// 功能ID
        /// </summary>
        public string FunctionId { get; set; }//功能ID
        /// <summary>
        /// 开始时间
        /// </summary>
        public DateTime? TimeStart { get; set; }//开始时间
    }
}
