/*
 * Shows the update prompt as a panel that slides up into the bottom-right corner of the current
 * screen's working area and counts down once per second. When the count reaches zero, it slides
 * down and then behaves as if Cancel had been clicked. Ok and Cancel both close the window and
 * then raise NoticeStateChanged with the choice. SetMessage fills NoticeText, which the XAML can
 * bind because DataContext is the window itself.
 */
using System;
using System.Windows;
using HSUCF.WPF.Controls;
using HSUCF.WPF.Core;
using System.Windows.Media.Animation;
using System.Windows.Forms;
using System.Windows.Interop;
using System.Windows.Threading;
using System.Windows.Media;

namespace EIRT
{
    public partial class UpdateNoticeWnd : HsWindow
    {
        /// <summary>
        /// Read only once in the constructor; setting it later does not change the countdown, which
        /// runs on the _timeoutCounter copy.
        /// </summary>
        public int Timout
        {
            get;
            set;
        }

        public string NoticeText
        {
            get { return (string)GetValue(NoticeTextProperty); }
            set { SetValue(NoticeTextProperty, value); }
        }

        public static DependencyProperty NoticeTextProperty = DependencyProperty.Register("NoticeText", typeof(string), typeof(UpdateNoticeWnd), new PropertyMetadata(""));

        public event EventHandler<UpdateNoticeStateChangedEventArgs> NoticeStateChanged;

        private int _timeoutCounter;

        public UpdateNoticeWnd()
        {
            InitializeComponent();
            this.Loaded += UpdateNoticeWnd_Loaded;
            this.DataContext = this;
            Timout = 5;
            _timeoutCounter = Timout;

            // The timer starts in the constructor, before the window is shown, and is stopped when
            // the window closes.
            DispatcherTimer updateTimeoutTextTimer = new DispatcherTimer();
            updateTimeoutTextTimer.Interval = new TimeSpan(0,0,1);
            updateTimeoutTextTimer.Tick += (s,e)=>
                {
                    _timeoutCounter--;
                    // With Timout 5, the ticks display 4, 3, 2, 1 and then 0, and on that fifth
                    // tick the timer stops and the closing slide begins.
                    if (_timeoutCounter == 0)
                    {
                        updateTimeoutTextTimer.Stop();
                        #region 收取提示窗体
                        DoubleAnimation transDownAnimation = new DoubleAnimation(this.Height, new Duration(new TimeSpan(0, 0, 0, 1, 500)));
                        transDownAnimation.EasingFunction = new CubicEase() { EasingMode = EasingMode.EaseOut };
                        transDownAnimation.Completed += (ss, ee)=>
                            {
                                this.Cancel_Click(null, null);
                            };
                        // Animates the Y offset of the Grid's RenderTransform from XAML to the
                        // window height over 1.5 seconds, moving the content down out of view
                        // before Cancel_Click runs.
                        this.Grid.RenderTransform.BeginAnimation(TranslateTransform.YProperty, transDownAnimation); 
                        #endregion
                    }
                    // Set after the zero check so that 0 is still displayed while the panel slides
                    // away.
                    TimeoutText.Text = _timeoutCounter.ToString();
                };
            updateTimeoutTextTimer.Start();
            this.Closed += (s, e) => updateTimeoutTextTimer.Stop();
        }

        public void SetMessage(string size, string date)
        {
            NoticeText = string.Format("大小：{0}，{1}", size, date);
        }

        void UpdateNoticeWnd_Loaded(object sender, RoutedEventArgs e)
        {
            Screen scr = Screen.FromHandle(new WindowInteropHelper(this).Handle);
            // Screen reports device pixels, and TransformFromDevice converts them to WPF units; at
            // 150% scaling, a corner at (1920, 1040) becomes (1280, 693.33), so the window fits
            // under DPI scaling.
            Point workingAreaEnd = PresentationSource.FromVisual(this).CompositionTarget.TransformFromDevice.Transform(new Point(scr.WorkingArea.Right, scr.WorkingArea.Bottom));
            Left = workingAreaEnd.X - this.Width;
            Top = workingAreaEnd.Y - this.Height;

            // Animates Y from its current value to 0, sliding the content up into place.
            DoubleAnimation transUpAnimation = new DoubleAnimation(0, new Duration(new TimeSpan(0, 0, 0, 1, 500)));
            transUpAnimation.EasingFunction = new CubicEase() { EasingMode = EasingMode.EaseOut };
            this.Grid.RenderTransform.BeginAnimation(TranslateTransform.YProperty, transUpAnimation); 
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
            OnNoticeStateChanged(new UpdateNoticeStateChangedEventArgs(UpdateNoticeState.Cancel));
        }

        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            Close();
            OnNoticeStateChanged(new UpdateNoticeStateChangedEventArgs(UpdateNoticeState.Ok));
        }

        protected virtual void OnNoticeStateChanged(UpdateNoticeStateChangedEventArgs e)
        {
            // The null check avoids invoking an event that has no subscribers.
            if (NoticeStateChanged != null)
            {
                NoticeStateChanged(this, e);
            }
        }
    }

    public enum UpdateNoticeState
    {
        Ok,
        Cancel
    }

    public class UpdateNoticeStateChangedEventArgs : EventArgs
    {
        public UpdateNoticeStateChangedEventArgs(UpdateNoticeState state)
        {
            UpdateNoticeState = state;
        }

        /// <summary>
        /// Set only by the constructor, so the reported state cannot change after the event is
        /// raised.
        /// </summary>
        public UpdateNoticeState UpdateNoticeState
        {
            get;
            private set;
        }
    }
}
