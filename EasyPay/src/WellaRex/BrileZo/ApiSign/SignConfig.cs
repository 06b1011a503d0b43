/*
 * Holds an app key and app secret in static fields exposed as static properties. They are shared
 * by the whole process and read and written without locking. Creating a SignConfig instance
 * changes neither value, because the constructor is empty.
 */
namespace WellaRex.BrileZo.ApiSign
{
    public class SignConfig
    {
        #region 属性

        private static string appkey = "";
        /// <summary>
        /// AppKey
        /// </summary>
        public static string AppKey
        {
            get
            {
                return appkey;
            }
            set
            {
                appkey = value;
            }
        }


        private static string appsecret = "";
        /// <summary>
        /// ApiSecret
        /// </summary>
        public static string AppSecret
        {
            get
            {
                return appsecret;
            }
            set
            {
                appsecret = value;
            }
        }
        #endregion
        public SignConfig()
        {
        }
    }
}
