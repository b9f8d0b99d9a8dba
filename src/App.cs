/*
 * Enforces a single running instance per executable path with a named mutex, and brings the
 * existing window forward when a second copy is started. On startup it configures the embedded
 * browser, empties the cookies folder, and installs crash handlers that log and then kill the
 * process. It also hooks power and session events that reset the main window's TimeCount, then
 * connects to T2 on a background thread. Once T2 registers, the auto updater starts, and its
 * OnUpdate callback shows UpdateNoticeWnd on the UI thread and returns the user's choice.
 * ValidUser checks a login through a T2 request, and Msg routes status text to the login window
 * from any thread.
 */
using System;
using System.Configuration;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using HSUCF.WPF.Core;
using System.Diagnostics;
using System.Threading;
using System.Runtime.InteropServices;
using HSUCF.Tools;
using HSUCF.Communication;
using System.Windows.Controls.Primitives;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Controls;
using System.Windows.Media.Effects;
using System.Windows.Media.Animation;
using System.IO;
using System.Timers;
using Microsoft.Win32;
using HSUCF.WPF.WebBrowser;
using System.Net;
using System.Diagnostics.Eventing.Reader;
using System.Security.Principal;
using System.Security.Permissions;
using HSUCF.WPF.Controls;
using System.Security.Cryptography;
using System.Web;
using System.Runtime.InteropServices.ComTypes;

namespace EIRT
{
    /// <summary>
    /// App.xaml 的交互逻辑
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Named mutex owned by the first instance; it is created in Main and stays held while the
        /// application runs.
        /// </summary>
        public static Mutex Run;

        /// <summary>
        /// Passed to ShowWindowAsync so that a minimized window of the running instance is restored
        /// before it is brought to the front.
        /// </summary>
        private const int SW_RESTORE = 9;

        [DllImport("User32.dll", EntryPoint = "ShowWindowAsync")]
        private static extern bool ShowWindowAsync(IntPtr hWnd, int cmdShow);
        [DllImport("User32.dll", EntryPoint = "SetForegroundWindow")]
        private static extern bool SetForegroundWindow(IntPtr hWnd);


        protected override void OnStartup(StartupEventArgs e)
        {

            // Accepts a server certificate only when SSL validation reports no policy errors; this
            // callback applies to the whole process for ServicePointManager-based connections.
            ServicePointManager.ServerCertificateValidationCallback = (sender, certificate, chain, errors) => { return errors == SslPolicyErrors.None; };
            //设置缓存路径
            WebBrowserManager.EnableFlash   = true;
            // The relative paths "cache" and the "cookies" folder below resolve against the
            // current working directory.
            WebBrowserManager.SetCachePath("cache");

            // Clears the cookies folder's contents on every start; the folder itself is kept.
            DelectDir("cookies");

            //启动是否允许回退
            WebBrowserManager.BackspaceNavigation  = false;
            WebBrowserManager.IgnoreCertificateErrors  =false;
            WebBrowserManager.Start();
            WebBrowserManager.Debugging  = true;


            base.OnStartup(e);
            // Both crash handlers log the exception and then kill the process, so an unhandled
            // exception on the UI thread or any other thread ends the application without a
            // dialog.
            DispatcherUnhandledException += App_DispatcherUnhandledException;
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;

            // Both system events end up setting MainWnd.TimeCount to 0, after a session switch or
            // a resume from sleep.
            SystemEvents.PowerModeChanged += new PowerModeChangedEventHandler(SystemEvents_PowerModeChanged);
            SystemEvents.SessionSwitch += new SessionSwitchEventHandler(SystemEvents_SessionSwitch);
            // Returns at once; the connection proceeds on its own thread while the UI starts.
            ConnectT2();
        }


        /// <summary>
        /// 删除文件夹及子文件夹目录
        /// </summary>
        /// <param name="srcPath">文件夹路径</param>
        private void DelectDir(string srcPath)
        {
            // Any exception, such as a missing folder or a locked file, stops the loop silently,
            // and any entries not yet visited stay in place.
            try
            {
                DirectoryInfo dir = new DirectoryInfo(srcPath);
                FileSystemInfo[] fileinfo = dir.GetFileSystemInfos();  //返回目录中所有文件和子目录
                foreach (FileSystemInfo i in fileinfo)
                {
                    // Subdirectories are deleted recursively with their contents, while plain
                    // files are deleted one by one.
                    if (i is DirectoryInfo)            //判断是否文件夹
                    {
                        DirectoryInfo subdir = new DirectoryInfo(i.FullName);
                        subdir.Delete(true);          //删除子目录和文件
                    }
                    else
                    {
                        File.Delete(i.FullName);      //删除指定文件
                    }
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// 切换用户会话触发
        /// </summary>
        void SystemEvents_SessionSwitch(object sender, SessionSwitchEventArgs e)
        {
            // Before login the main window is not a MainWnd, so the cast yields null and the event
            // is ignored.
            MainWnd win = Application.Current.MainWindow as MainWnd;
            if (win == null) return;
            win.TimeCount = 0;
        }

        /// <summary>
        /// 电源状态变更时触发
        /// </summary>
        void SystemEvents_PowerModeChanged(object sender, PowerModeChangedEventArgs e)
        {
            // Only Resume resets the counter; Suspend and StatusChange are ignored.
            if (e.Mode ==PowerModes.Resume)
            {
                MainWnd win = Application.Current.MainWindow as MainWnd;
                if (win == null) return;
                win.TimeCount = 0;
            }
        }

        private void AutoUpdater_UpdateExceptionOccur(object sender, UpdateExceptionEventArgs e)
        {

        }

        private void App_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            UcfContext.LogError(e.Exception.ToString());
            // Handled is set so WPF does not show its own crash handling, but the process is then
            // killed anyway.
            e.Handled = true;
            Process.GetCurrentProcess().Kill();
        }

        private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            UcfContext.LogError(e.ExceptionObject.ToString());
            Process.GetCurrentProcess().Kill();
        }

        protected override void OnExit(ExitEventArgs e)
        {
            base.OnExit(e);
            // Kill runs from inside app.Run, so on a normal exit the mutex release after app.Run
            // in Main is not reached; the operating system frees the mutex when the process ends.
            Process.GetCurrentProcess().Kill();
        }
        
        [STAThread]
        public static void Main()
        {
            bool createdNew = false;
            //带文件路径，避免不同程序使用同一个Mutex
            string mutexName = System.Windows.Forms.Application.ExecutablePath.Replace('\\', '_');
            // Requests initial ownership; createdNew is false when another process using the same
            // executable path already holds this name.
            Run = new Mutex(true, mutexName, out createdNew);
            if (createdNew)
            {
                App app = new App();
                app.InitializeComponent();
                app.Run();
                try
                {
                    Run.ReleaseMutex();
                    Run.Close();
                }
                catch
                {

                }
            }
            else
            {
                // If no matching process is found, for example because the other instance has just
                // exited, nothing is shown and the event is only logged.
                Process instance = RunningInstance();
                if (instance != null)
                {
                    HandleRunningInstance(instance);
                }
                else
                {
                    UcfContext.LogInfo("启动异常，未找到相应进程");
                }
            }
        }

        /// <summary>
        /// Returns the first process that has the same process name and the same main module file
        /// path as this one, but a different Id; otherwise returns null.
        /// </summary>
        private static Process RunningInstance()
        {
            Process current = Process.GetCurrentProcess();
            Process[] processes = Process.GetProcessesByName(current.ProcessName);

            //遍历正在有相同名字运行的例程
            foreach (Process process in processes)
            {
                //忽略现有的例程
                if (process.Id != current.Id)
                {
                    //确保例程从EXE文件运行
                    if (process.MainModule.FileName ==
                    current.MainModule.FileName)
                    return process;
                
                }
            }
            return null;
        }

        private static void HandleRunningInstance(Process instance)
        {
            ShowWindowAsync(instance.MainWindowHandle, SW_RESTORE);
            SetForegroundWindow(instance.MainWindowHandle);
        }

        /// <summary>
        /// 与服务器连接
        /// </summary>
        private void ConnectT2()
        {
            // Runs as a background thread so that a pending connect does not keep the process
            // alive at shutdown.
            new Thread(() =>
            {
                Msg("正在连接T2通讯服务...");
                try
                {
                    IT2DataHandler t2 = UcfContext.T2;
                    // Handlers are attached before Connect. OnRegister starts AutoUpdate from the
                    // T2 callback, and Msg marshals the status text to the UI thread.
                    t2.OnRegister += (sd, e) =>
                        {
                            Msg("T2连接成功!");
                            AutoUpdate();
                        };
                    t2.OnClose += (sd, e) =>
                        {
                            Msg("T2连接断开!");
                        };
                    // The configuration is rebuilt from the T2Servers setting and fixed values,
                    // then saved before Init. Only LicenseFile is made absolute from
                    // BaseDirectory; the other paths stay relative.
                    t2.Configuration = new T2Configuration();
                    t2.Configuration.LicenseFile = AppDomain.CurrentDomain.BaseDirectory + @"\Config\sys\Communication\license.dat";
                    t2.Configuration.Servers = ConfigurationManager.AppSettings["T2Servers"];
                    t2.Configuration.UpdateTopic = "secu.file_update";
                    t2.Configuration.UpdateFilterDir = "O4";
                    t2.Configuration.UpdateSaveDir = @"temp\update\download";
                    t2.SaveConfiguration(false);
                    t2.Init(@"Config\sys\Communication\t2sdk.ini", true);
                    t2.Connect(10000);
                }
                catch (T2CommunicationException ex)
                {
                    // Only T2CommunicationException is caught here; any other exception on this
                    // thread reaches CurrentDomain_UnhandledException, which kills the process.
                    Msg("T2连接失败..." + ex.Message, true);
                }
            })
            { IsBackground = true }.Start();
        }
        private void Msg(string msg, bool isLog = false)
        {
            // BeginInvoke posts the update without waiting, so Msg can be called from any thread;
            // the text appears only while the main window is the LoginWnd, and it is logged only
            // when isLog is true.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                LoginWnd login = MainWindow as LoginWnd;
                if (login != null)
                {
                    login.txtStatus.Text = msg;
                }
            }));
            if (isLog)
            {
                UcfContext.LogInfo(msg);
            }
        }
        private static string EscapeSqlValue(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
        /// <summary>
        /// Returns false when T2 reports a non-zero ReturnCode or ErrorNo, when the reply is empty,
        /// or on any exception. Otherwise it stores the name column of each returned row as the
        /// current user, so the last row wins, and returns true.
        /// </summary>
        internal bool ValidUser(string user, string pwd)
        {
            IT2DataHandler t2 = UcfContext.T2;
            Msg("验证用户名密码...");
            try
            {
                var packer = t2.GetT2Packer();
                packer.BeginPack();
                // Values are matched to fields by position, so the five AddValue calls below must
                // keep this field order.
                packer.AddField("action", T2PackerFieldType.T2_VT_STRING, 16000000, 4);
                packer.AddField("sDSName", T2PackerFieldType.T2_VT_STRING, 16000000, 4);
                packer.AddField("selectText", T2PackerFieldType.T2_VT_STRING, 16000000, 4);
                packer.AddField("name", T2PackerFieldType.T2_VT_STRING, 16000000, 4);
                packer.AddField("password", T2PackerFieldType.T2_VT_STRING, 16000000, 4);

                packer.AddValue("1");
                packer.AddValue("usersvr");
                packer.AddValue("select * from UcfUserInfo where name=@name && password=@password");
                packer.AddValue(user);
                packer.AddValue(pwd);
                packer.EndPack();

                IT2ESBMessage msg = t2.SyncSend(70, packer);
                // The packer is returned to T2 right after sending; from here on only the reply
                // message is used.
                t2.ReleaseT2Packer(packer);
                if (msg.ReturnCode != 0 || msg.ErrorNo != 0)
                {
                    t2.ReleaseT2Esbmsg(msg);
                    // The failure is shown on the login window but not logged, because isLog
                    // defaults to false.
                    Msg(string.Format("用户名:{0}登陆失败! {1}", user, msg.ErrorInfo));
                    return false;
                }
                HSUCF.Communication.IT2UnPacker unpack = t2.GetT2UnPacker(msg.MsgBody);
                t2.ReleaseT2Esbmsg(msg);
                if (unpack.IsEmpty)
                {
                    t2.ReleaseT2UnPacker(unpack);
                    return false;
                }
                while (!unpack.IsEOF)
                {
                    // The id column is read but its value is not used.
                    unpack.GetStr("id");
                    UcfContext.SetUser(unpack.GetStr("name"));
                    unpack.Next();
                }
                t2.ReleaseT2UnPacker(unpack);
                Msg(string.Format("用户名:{0}验证成功!", UcfContext.UserName), true);
                return true;
            }
            catch (T2CommunicationException)
            {
                return false;
            }
            catch (T2UnPackerException)
            {
                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }
        /// <summary>
        /// 启动自动更新器
        /// </summary>
        private void AutoUpdate()
        {
            UpdaterStartInfo startInfo = new UpdaterStartInfo();
            startInfo.ConfigFile = @"Config\sys\Communication\t2sdk.ini";//t2的地址配置文件
            startInfo.MainAppName = "EIRT.exe";
            startInfo.UpdaterAppName = @"HSUCF\HSUCF.Update.exe";//自动更新文件
            startInfo.LogDir = @"update\log\";

            // Removing the handler before adding it keeps a single subscription even though every
            // T2 registration calls AutoUpdate again.
            AutoUpdater.OnUpdate -= AutoUpdater_OnUpdate;
            AutoUpdater.OnUpdate += AutoUpdater_OnUpdate;
            AutoUpdater.Start(startInfo);

        }
        private void HttpAutoUpdate()
        {
            UpdaterStartInfo startInfo = new UpdaterStartInfo();
            startInfo.MainAppName = "HSUCFDemo.exe";
            startInfo.UpdaterAppName = @"HSUCF\HSUCF.Update.exe";
            startInfo.HttpServer = "http://update.example/update/";
            startInfo.UpdateMode = UpdateMode.Force;
            startInfo.LogDir = @"update\log\";
            startInfo.WorkingPath = @".\";
            startInfo.DownLoadPath = @"update\download";
            AutoUpdater.Start(startInfo);
        }

        /// <summary>
        /// Dispatcher.Invoke blocks the updater's thread until the modal notice closes, so result
        /// holds the choice when it is returned: 1 for Ok, and 0 for Cancel or for the timeout,
        /// which goes through Cancel_Click.
        /// </summary>
        private int AutoUpdater_OnUpdate(string size, string date)
        {
            int result = 0;
            Dispatcher.Invoke(new Action(() =>
            {
                UpdateNoticeWnd notice = new UpdateNoticeWnd();
                notice.SetMessage(size, date);
                notice.NoticeStateChanged += (sd, e) =>
                {
                    result = e.UpdateNoticeState == UpdateNoticeState.Ok ? 1 : 0;
                };
                notice.ShowDialog();
            }));
            return result;
        }
    }
}
