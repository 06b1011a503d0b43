/*
 * The signed-in user (IUserAccount.User) and, for the account page, its display copy (Name,
 * ExpireDate). It sits in namespace EasyPay, where the plug-in names it. A member whose expiry year
 * is 2099 (or 9999) is a forever member.
 */
using System;
using System.Collections.Generic;

namespace EasyPay
{
    public class UserInfo
    {
        public string UserName { get; set; }
        public string ShowName { get; set; }
        public bool IsVIP { get; set; }
        /// <summary>
        /// 到期日期 yyyy-MM-dd
        /// </summary>
        public string ExpiredDate { get; set; }
        public List<Dictionary<string, string>> functions { get; set; }
        /// <summary>
        /// 缓存时间
        /// </summary>
        public DateTime UpdateDate { get; set; }

        public bool IsForeverVIP
        {
            get
            {
                return IsVIP && DateTime.TryParse(ExpiredDate, out DateTime date) && (date.Year == 2099 || date.Year == 9999);
            }
        }

        public string Name { get; set; }
        public string ExpireDate { get; set; }

        public void Reset()
        {
            UserName = ShowName = ExpiredDate = Name = ExpireDate = null;
            IsVIP = false;
            functions = null;
        }
    }
}
