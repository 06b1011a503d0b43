/*
 * Holds the signed-in token and ID in one shared instance created on first access. Clear nulls
 * both values but keeps the instance, so later reads of Instance return the same emptied object.
 */
namespace EasyPay.BrileZo
{
    public class LyUserInfo
    {
        static LyUserInfo instance = null;

        public string Token
        {
            get;
            set;
        }
        public string EvritraID
        {
            get;
            set;
        }

        public static LyUserInfo Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new LyUserInfo();
                }
                return instance;
            }
        }

        /// <summary>
        ///退出登录 
        /// </summary>
        public void Clear()
        {
            Token = null;
            EvritraID = null;
        }
    }
}
