/*
 * Shows a modal message box through static ShowDialog overloads. It offers either an OK button or
 * Yes/No buttons, plus an optional icon. Each overload builds a fresh window, applies the buttons
 * and then the icon, and returns the dialog result. OK and Yes give true; No gives false.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;

namespace UWBLaserMarkingKr
{
    /// <summary>
    /// BKMessageBox.xaml에 대한 상호 작용 논리
    /// </summary>

    public partial class BKMessageBox : Window
    {
        /// <summary>
        /// Holds the most recently created box; every ShowDialog call replaces it.
        /// </summary>
        private static BKMessageBox _messageBox;

        public enum MessageBoxButtonType
        {
            OK = 0,

            YesNo
        }

        /// <summary>
        /// The one-argument form always shows an OK button with the Error icon.
        /// </summary>
        public static bool ShowDialog(string msg)
        {
            _messageBox = new BKMessageBox(msg);
            _messageBox.SetButton(MessageBoxButtonType.OK);
            _messageBox.SetImage(MessageBoxImage.Error);
            // WPF returns false rather than null when a dialog closes without a result, so the
            // cast sees true or false.
            return (bool)_messageBox.ShowDialog();
        }

        /// <summary>
        /// This overload shows no icon; the caller picks OK or Yes/No.
        /// </summary>
        public static bool ShowDialog(string msg, MessageBoxButtonType btn)
        {
            _messageBox = new BKMessageBox(msg);
            _messageBox.SetButton(btn);
            _messageBox.SetImage(MessageBoxImage.None);
            return (bool)_messageBox.ShowDialog();
        }

        public static bool ShowDialog(string msg, MessageBoxButtonType btn, MessageBoxImage img)
        {
            _messageBox = new BKMessageBox(msg);
            _messageBox.SetButton(btn);
            _messageBox.SetImage(img);
            return (bool)_messageBox.ShowDialog();
        }

        public enum MessageBoxImage
        {
            Question = 0,

            Information = 1,

            Error = 2,

            None = 3
        }

        public BKMessageBox(string message)
        {
            InitializeComponent();
            this.txtMessage.Text = message;
        }

        /// <summary>
        /// For OK, this hides Yes and No, makes OK the Enter default and gives it focus. For YesNo,
        /// it only makes Yes the default and leaves button visibility as it is.
        /// </summary>
        private void SetButton(MessageBoxButtonType type)
        {
            switch (type)
            {
                case MessageBoxButtonType.OK:
                    this.OK.Visibility = Visibility.Visible;
                    this.OK.IsDefault = true;
                    this.Yes.Visibility = Visibility.Hidden;
                    this.No.Visibility = Visibility.Hidden;
                    this.OK.Focus();
                    break;

                case MessageBoxButtonType.YesNo:
                    this.Yes.IsDefault = true;
                    break;
            }
        }

        /// <summary>
        /// Maps the icon choice to a packaged image path; Error uses the warning image. None
        /// returns before loading anything, so the image box keeps whatever source it already had.
        /// </summary>
        private void SetImage(MessageBoxImage icon)
        {
            string str = "";
            switch (icon)
            {
                case MessageBoxImage.Question:
                    str = "/Resources/question.png";
                    break;

                case MessageBoxImage.Information:
                    str = "/Resources/info.png";
                    break;

                case MessageBoxImage.Error:
                    str = "/Resources/warning.png";
                    break;

                case MessageBoxImage.None:
                    return;
            }
            // RelativeOrAbsolute lets the leading-slash path resolve against the application's own
            // resources.
            Uri uri = new Uri(str, UriKind.RelativeOrAbsolute);
            this.ImageBox.Source = new BitmapImage(uri);
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {

        }

        private void CommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>
        /// Closing this way leaves DialogResult unset, which the static helpers then return as
        /// false.
        /// </summary>
        private void CommandBinding_Close(object sender, ExecutedRoutedEventArgs e)
        {
            SystemCommands.CloseWindow(this);
        }

        private void Yes_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }

        /// <summary>
        /// No is the only button that yields false.
        /// </summary>
        private void No_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }
    }
}
