/*
 * Base class of the helpers that screens bind to: raises PropertyChanged for the name given.
 */
using System.ComponentModel;

namespace CamoryUI
{
    public class UIVm : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// 通知属性已改变
        /// </summary>
        public void OnPropertiesChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
