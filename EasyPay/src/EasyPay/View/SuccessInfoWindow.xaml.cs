/*
 * A notice window that shows a message, waits one second, then fades out over 0.2 s and closes
 * itself.
 */
using System;
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace EasyPay.View
{ 

    public partial class SuccessInfoWindow : Window
    {
        public SuccessInfoWindow()
        {
            InitializeComponent();
        }        
        public void StartCloseTimer(string defaultText="支付成功")
        {
            this.textBlock.Text = defaultText;
            //成功之后停留1秒钟之后 自动消失
            DispatcherTimer timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(1) };
            timer.Tick += TimerTick;
            timer.Start();
        }
        /// <summary>
        /// 自动淡出
        /// </summary>
        private void TimerTick(object sender, EventArgs e)
        {
            DispatcherTimer timer = (DispatcherTimer)sender;
            // Stopping and detaching makes the one-second wait fire once, so the fade starts only
            // once.
            timer.Stop();
            timer.Tick -= TimerTick;

            DoubleAnimation doubleAnimation = new DoubleAnimation(
                1, 0, new Duration(TimeSpan.FromSeconds(0.2)));

            // Close waits for the fade to finish, so the window disappears about 1.2 s after
            // StartCloseTimer.
            doubleAnimation.Completed += (a, b) => { Close(); };
            this.BeginAnimation(UIElement.OpacityProperty, doubleAnimation);
        }

    }
}
