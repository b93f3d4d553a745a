/*
 * Asks for a password and reports the outcome through bSuccess. bSuccess stays false unless the
 * entry equals a fixed string literal. Pressing Enter in the box and clicking the login button run
 * the same check. A match closes the window; a mismatch shows an error label and keeps the window
 * open for another try.
 */
using System.Windows;
using System.Windows.Automation.Provider;
using System.Windows.Controls;
using System.Windows.Input;

namespace UWBLaserMarkingKr
{
    /// <summary>
    /// PasswordWindow.xaml에 대한 상호 작용 논리
    /// </summary>
    
    public partial class PasswordWindow : System.Windows.Window
    {        
        /// <summary>
        /// Callers read this after the window closes. It is false from construction, after a wrong
        /// entry, and when the window is closed by other means.
        /// </summary>
        public bool bSuccess { get; set; }      
        
        public PasswordWindow()
        {
            this.bSuccess = false;
            this.InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Focus goes to the password box so typing can start at once.
            this.txtPassword.Focus();  
        }
        

        private void txtPassword_KeyUp(object sender, KeyEventArgs e)
        {
            // The check runs on key release and only for the Return key; other keys do nothing.
            if (e.Key == Key.Return)
                if (this.txtPassword.Password == "<PASSWORD>")
                {
                    this.bSuccess = true;
                    this.Close();
                }
                else
                {
                    this.bSuccess = false;
                    // The window stays open after a wrong entry, so the user can try again.
                    Label1.Content = "Wrong password!";
                }
        }

        private void Login_Click(object sender, RoutedEventArgs e)
        {
            if (this.txtPassword.Password == "<PASSWORD>")
            {
                this.bSuccess = true;
                this.Close();
            }
            else
            {
                // Same outcome as pressing Enter with a wrong password.
                this.bSuccess = false;
                Label1.Content = "Wrong password!";
            }
        }

        private void CommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void CommandBinding_Minimize(object sender, ExecutedRoutedEventArgs e)
        {
            SystemCommands.MinimizeWindow(this);
        }

        private void CommandBinding_Maximize(object sender, ExecutedRoutedEventArgs e)
        {
            SystemCommands.MaximizeWindow(this);
        }

        private void CommandBinding_Restore(object sender, ExecutedRoutedEventArgs e)
        {
            SystemCommands.RestoreWindow(this);
        }

        private void CommandBinding_Close(object sender, ExecutedRoutedEventArgs e)
        {
            SystemCommands.CloseWindow(this);
        }
    }
}
