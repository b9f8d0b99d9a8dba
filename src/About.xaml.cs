/*
 * Fills the About window on load with the executing assembly's version, the ClientName value from
 * the application settings and a logo image painted into rectImage.
 */
using System;
using System.Windows;
using HSUCF.WPF.Controls;
using HSUCF.WPF.Core;
using System.Reflection;

namespace EIRT
{
    /// <summary>
    /// About.xaml 的交互逻辑
    /// </summary>
    public partial class About : HsWindow
    {
        public About()
        {
            InitializeComponent();
        }

        private void HsWindow_Loaded(object sender, RoutedEventArgs e)
        {
            var version = Assembly.GetExecutingAssembly().GetName().Version;
            txtVersion.Text = string.Format("版本：{0}", version);
            clientName.Text =System.Configuration.ConfigurationManager.AppSettings["ClientName"];

            // The logo path is relative, so it resolves against the current working directory. The
            // bitmap is saved as PNG into a memory stream and disposed before the brush is built,
            // so the brush image comes from the stream and the bitmap no longer holds the file.
            System.Drawing.Bitmap stamp = new System.Drawing.Bitmap("Image/logo_about.png");
            System.IO.MemoryStream ms = new System.IO.MemoryStream();
            stamp.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
            stamp.Dispose();
            System.Windows.Media.ImageBrush ib = new System.Windows.Media.ImageBrush();
            System.Windows.Media.ImageSourceConverter isc = new System.Windows.Media.ImageSourceConverter();
            ib.ImageSource = (System.Windows.Media.ImageSource)isc.ConvertFrom(ms);
            rectImage.Fill = ib;
        }
    }
}
