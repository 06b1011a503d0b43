/*
 * User settings of the library: NotRemindAgain (the retention popup is not shown again).
 */
using System.Configuration;

namespace EasyPay.Properties
{
    internal sealed class Settings : ApplicationSettingsBase
    {
        private static readonly Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default => defaultInstance;

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool NotRemindAgain
        {
            get { return (bool)this["NotRemindAgain"]; }
            set { this["NotRemindAgain"] = value; }
        }
    }
}
