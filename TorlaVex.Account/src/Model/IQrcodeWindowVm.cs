/*
 * Properties a QR sign-in window binds to. WxOfficialLogin sets Qrcode when the window loads and
 * updates QrcodeState from its background polling loop.
 */
using TorlaVex.ServerCommunicate.JsonModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Media;

namespace TorlaVex.Account.Model
{
    /// <summary>
    /// 扫码窗口控制接口
    /// </summary>
    public interface IQrcodeWindowVm: INotifyPropertyChanged
    {
        void OnPropertyChanged([CallerMemberName] string propertyName = null);
        Size QrcodeSize { get; set; }
        string Qrcode { get; set; }
        ImageSource QrcodeImage { get; }
        LoginQrcodeState QrcodeState { get; set; }

        string Tip { get; set; }
        string Title { get; set; }
    }
}
