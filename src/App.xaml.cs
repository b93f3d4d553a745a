/*
 * Keeps a single instance running. If another process with the same name exists, it shows a
 * message, brings that process's window up maximized and in front, then exits. Otherwise it reads
 * the configuration, runs the login dialog, and only then shows the main window.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Windows;


namespace UWBLaserMarkingKr
{
    /// <summary>
    /// App.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Passed to ShowWindow so the other instance comes back maximized, even if it was
        /// minimized.
        /// </summary>
        private const int SW_SHOWMAXIMIZED = 3;

        [DllImport("User32.dll")]
        private static extern bool SetForegroundWindow(IntPtr handle);
        [DllImport("User32.dll")]
        private static extern int ShowWindow(IntPtr hWnd, int nCmdShow);
        [DllImport("user32.dll")]
        private static extern void BringWindowToTop(IntPtr hWnd);



        private void Application_Startup(object sender, StartupEventArgs e)
        {
            // The returned list includes this process too, so a count above one means another copy
            // is already running.
            var ap = Process.GetProcessesByName("UWBLaserMarkingKr");
            if (ap.Length > 1)  // 프로세스가 실행 중이면
            {
                TorvoRix.Logger.Instance.Info("중복실행");
                BKMessageBox.ShowDialog("Application is already running!");

                foreach (Process info in ap)  // 프로세스가 2개 이상일수도 있으므로 리스트로 받아서 루프를 돌려줌
                {

                    if (info.Id != Process.GetCurrentProcess().Id)  // 자기 자신이 아닌 다른 프로세스를 찾는다
                    {
                        // 기존 창을 최대화하여 표시한다.
                        ShowWindow(info.MainWindowHandle, SW_SHOWMAXIMIZED);

                        // 기존 창을 Foreground로 가져온다.
                        SetForegroundWindow(info.MainWindowHandle);
                        BringWindowToTop(info.MainWindowHandle);
                    }
                }
                // Exit ends the whole process here; the return only leaves the handler.
                Environment.Exit(0);
                return; // 기존 프로세스를 활성화시켜줬으므로 새 프로세스는 종료됨            
            }

            MainWindow mainWindow = new MainWindow();
            // If the configuration can't be read, the app quits before any window is shown.
            if (!mainWindow.ReadConfig())
            {
                Environment.Exit(0);
                return;
            }
            LoginForm loginForm = new LoginForm(mainWindow);            
            loginForm.ShowDialog();
            // Only an explicit false result quits. If the login dialog closes with no result set,
            // the main window still opens.
            if (loginForm.DialogResult.HasValue)
            {
                if (!loginForm.DialogResult.Value)
                {
                    Environment.Exit(0);
                    return;
                }
            }
            mainWindow.Show();
        }
       
    }
}
