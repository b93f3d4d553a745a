/*
 * Runs the modal login dialog. Enter in the ID box or the Login button calls DoLogin, which loads
 * the ID list from the main window's file and stores a matching ID in its loginInfo before closing
 * with a true result. Exit and the close command end it with false.
 */
using System;
using System.Data;
using System.Windows;
using System.Windows.Input;
using TorvoRix;

namespace UWBLaserMarkingKr
{
    /// <summary>
    /// LoginForm.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class LoginForm : Window
    {
        /// <summary>
        /// Main window passed in at construction, whose IDInfoFile DoLogin reads and whose
        /// loginInfo it writes.
        /// </summary>
        MainWindow mainWindow;

        public LoginForm(MainWindow wnd)
        {
            mainWindow = wnd;
            this.InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Puts the caret in the ID box so typing starts there at once.
            this.txtID.Focus();
        }

        private void txtID_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                DoLogin();
            }
        }

        private void Login_Click(object sender, RoutedEventArgs e)
        {
            DoLogin();
        }

        private void Exit_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        /// <summary>
        /// Looks the typed ID up in the ID list that OptionForm keeps. A missing or unreadable
        /// list refuses every ID, like an ID that is not in it, and the dialog stays open.
        /// </summary>
        private void DoLogin()
        {
            // An empty box returns silently, with no log entry or message.
            if (txtID.Text == "")
                return;

            try
            {
                DataSet set = new DataSet();
                set.ReadXml(mainWindow.IDInfoFile);
                // Only the first table is searched; a file with no table throws here and lands in
                // the catch.
                foreach (DataRow row in set.Tables[0].Rows)
                {
                    // Exact, case-sensitive match. A row missing the ID column throws and is
                    // caught below.
                    if (row["ID"].ToString() == txtID.Text)
                    {
                        mainWindow.loginInfo.ID = txtID.Text;
                        Logger.Instance.Info("Login : " + txtID.Text);
                        // Closes the dialog with success; the return skips the failure steps
                        // below.
                        DialogResult = true;
                        return;
                    }
                }
            }
            catch (Exception ex)
            {
                // After logging, control falls through to the same refusal path as an unmatched
                // ID.
                Logger.Instance.Error("LoginForm:DoLogin : " + ex.Message + " ---" + mainWindow.IDInfoFile);
            }

            Logger.Instance.Warn("Unknown ID : " + txtID.Text);
            Label1.Content = "Unknown ID!";
            // Clears the box so the next attempt starts fresh.
            txtID.Text = "";
        }

        private void CommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // The close command is always enabled.
            e.CanExecute = true;
        }

        private void CommandBinding_Close(object sender, ExecutedRoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
