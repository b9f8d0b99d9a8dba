using HSUCF.WPF.Controls;

namespace EIRT
{
    /// <summary>
    /// 主窗口
    /// </summary>
    public partial class MainWnd : HsWindow
    {
        /// <summary>
        /// 无操作的秒数
        /// </summary>
        public int TimeCount { get; set; }

        public MainWnd()
        {
            InitializeComponent();
        }
    }
}
