using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Interop;

namespace SysInfoEx
{
    public class App : Application
    {
        private static Mutex singleInstanceMutex = new Mutex(true, "AnyUniqueStringToYourApp");

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            if (!singleInstanceMutex.WaitOne(TimeSpan.Zero, true))
            {
                // 已有帶視窗的實例在運行時，直接結束本程式
                var currentProcess = Process.GetCurrentProcess();
                var runningProcess = Process.GetProcessesByName(currentProcess.ProcessName)
                    .Where(p => p.MainWindowHandle != IntPtr.Zero)
                    .FirstOrDefault();

                if (runningProcess != null)
                {
                    Current.Shutdown();
                    return;
                }
            }
        }

        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent()
        {
            this.StartupUri = new System.Uri("MainWindow.xaml", System.UriKind.Relative);
        }

        /// <summary>
        /// Application Entry Point.
        /// </summary>
        [System.STAThreadAttribute()]
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        public static void Main()
        {
            SysInfoEx.App app = new SysInfoEx.App();
            app.InitializeComponent();
            app.Run();
        }
    }
}
