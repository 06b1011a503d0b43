/*
 * Default view model for the QR-code login window. It holds the code text, display size, login
 * state, tip and title, and raises PropertyChanged for each so the bound window updates. Changing
 * Qrcode or QrcodeSize rebuilds QrcodeImage through GenerateQRCode, and every member is virtual so
 * a subclass can change any of them.
 */
using TorlaVex.ServerCommunicate.JsonModel;
using System;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace TorlaVex.Account.Model
{
    public class QrcodeWindowVm 
        : IQrcodeWindowVm, System.ComponentModel.INotifyPropertyChanged
    {
        protected string _qrcode;
        protected ImageSource _qrcodeSource;
        protected LoginQrcodeState _qrcodeState;
        /// <summary>
        /// Starts at 256 by 256 pixels.
        /// </summary>
        protected Size _qrcodeSize = new Size(256, 256);
        protected string _tip = "微信扫码登录";
        protected string _title = "微信扫码登录";

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        public virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
        public virtual Size QrcodeSize
        {
            get
            {
                return _qrcodeSize;
            }
            set
            {
                if (_qrcodeSize != value)
                {
                    _qrcodeSize = value;
                    OnPropertyChanged();
                    // The image is rebuilt after the size notification, so a second
                    // PropertyChanged follows for QrcodeImage.
                    this.QrcodeImage = GenerateQRCode(_qrcode, (int)_qrcodeSize.Width, (int)_qrcodeSize.Height);
                }
            }
        }
        public virtual string Qrcode
        {
            get
            {
                return _qrcode;
            }
            set
            {
                if (_qrcode != value)
                {
                    _qrcode = value;
                    OnPropertyChanged();
                    // Assigning the same text again does nothing; new text always regenerates the
                    // image.
                    this.QrcodeImage = GenerateQRCode(_qrcode, (int)_qrcodeSize.Width, (int)_qrcodeSize.Height);
                }
            }
        }


        public virtual ImageSource QrcodeImage
        {
            get
            {
                return _qrcodeSource;
            }
            // Raises PropertyChanged on every assignment, even when the same image is set again.
            protected set
            {
                _qrcodeSource = value;
                OnPropertyChanged();
            }
        }
        public virtual LoginQrcodeState QrcodeState
        {
            get { return _qrcodeState; }
            set
            {
                if (_qrcodeState != value)
                {
                    _qrcodeState = value;
                    OnPropertyChanged();
                }
            }
        }
        public virtual string Tip
        {
            get => _tip;
            set
            {
                if (_tip != value)
                {
                    _tip = value;
                    OnPropertyChanged();
                }
            }
        }
        public virtual string Title
        {
            get => _title;
            set
            {
                if (_title != value)
                {
                    _title = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Builds the image by reading content as an image URI; null or non-URI text makes the
        /// constructor throw, the catch returns null, and the window shows no image.
        /// </summary>
        protected virtual BitmapImage GenerateQRCode(string content, int width, int height)
        {
            try
            {
                return new BitmapImage(new Uri(content));
            }
            catch
            {
                return null;
            }
        }
    }
}
