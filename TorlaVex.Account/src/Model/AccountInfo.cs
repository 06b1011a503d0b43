/*
 * Plain data for a signed-in account and its per-function purchases; AccountManager keeps one as
 * CurrentAccount, and AccountCacheDataHelper stores it as JSON.
 */
using TorlaVex.Common.Enums;
using System;

namespace TorlaVex.Account.Model
{
    public class AccountInfo
    {
        public string Id { get; set; }
        public string UserName { get; set; }
        public bool IsVip { get; set; }
        public DateTime VipExpired { get; set; }
        /// <summary>
        /// Set when a login produces the account; LoginByAuto compares its date with today to
        /// decide whether the cache is too old.
        /// </summary>
        public DateTime CacheTime { get; set; }
        public AccountCategory LoginType { get; set; }
        public string Token { get; set; }
        public string HeadImage { get; set; }
        public string NickName { get; set; }
        public Function[]  Functions { get; set; }
    }

    public class Function
    {
        public string PurchaseType { get; set; }
        public DateTime? DateExpired { get; set; }
        public int UseNumber { get; set; }
        public string FunctionId { get; set; }
        public DateTime? TimeStart { get; set; }
    }
}
