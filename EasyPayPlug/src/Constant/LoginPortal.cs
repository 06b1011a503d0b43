/*
 * Holds the home-page entry label that is passed when opening the login or purchase views.
 */
namespace EasyPayPlug.Constant
{
    public static class LoginPortal
    {
        public const string HomePage = "首页";
    }

    public static class VipPortal
    {
        public const string HomePage = "首页";
    }
}
