/*
 * Asks the operator to scan the jig barcode and checks it against the value stored for the current
 * model number in Config\JigBarcode.xml under the working directory. On Enter, a match closes the
 * dialog with true; a mismatch is logged, shown and cleared so the operator can try again.
 */
using System;
using System.IO;
using System.Xml;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using TorvoRix;


namespace UWBLaserMarkingKr
{
    /// <summary>
    /// JigBarcodeScan.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class JigBarcodeScan : Window
    {
        MainWindow mainWindow;
        /// <summary>
        /// Resolved from the current directory when the window is created, not from the location of
        /// the executable.
        /// </summary>
        string jigBarcodeFile = Environment.CurrentDirectory + "\\Config\\JigBarcode.xml";
        public JigBarcodeScan(MainWindow wnd)
        {
            mainWindow = wnd;
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            txtJigBarcode.Focus();
        }

        private void Exit_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void txtJigBarcode_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                if (txtJigBarcode.Text != string.Empty)
                {
                    if (CheckJigBarcode(mainWindow.scannedData.ModelNo, txtJigBarcode.Text))
                    {
                        DialogResult = true;
                    }
                    else
                    {
                        Logger.Instance.Warn("Jig barcode doesn't match!");
                        BKMessageBox.ShowDialog("Jig barcode doesn't match!");
                        txtJigBarcode.Text = "";
                    }
                }
            }
        }

        /// <summary>
        /// Finds a child element of the JigBarcode root named after partNo and compares its text
        /// exactly with the scan. A missing file or a missing root counts as a match; a missing
        /// model entry, a different value or a load error returns false.
        /// </summary>
        private bool CheckJigBarcode(string partNo, string barcodeInput)
        {
            if (File.Exists(jigBarcodeFile))
            {
                XmlDocument xmlDoc = new XmlDocument();

                try
                {
                    xmlDoc.Load(jigBarcodeFile);
                    XmlNode root = xmlDoc.SelectSingleNode("/JigBarcode");
                    if (root != null)
                    {
                        if (root[partNo] == null)
                            return false;

                        if (root[partNo].InnerText != barcodeInput)
                            return false;
                    }
                }
                catch (Exception ex)
                {
                    Logger.Instance.Error("JigBarcodeScan:CheckJigBarcode : " + ex.Message + " ---" + jigBarcodeFile);
                    return false;
                }
            }
            return true;
        }
    }
}
