/*
 * Carries the merchant id, app id and key, copying them from LyHelper's static fields at
 * construction, so later edits to those fields affect only instances built afterwards.
 */
namespace EasyPay.BrileZo
{
    public class LoginParamJsonModel
    {
        public string mchId
        {
            get;
            set;
        }
        public string appid
        {
            get;
            set;
        }

        public string key
        {
            get;
            set;
        }

        public LoginParamJsonModel()
        {
            appid = LyHelper.AppId;
            mchId = LyHelper.MchId;
            key = LyHelper.Key;
        }
    }
}
