/*
 * Confirms that a scanned QR code matches the printed label: on Return, the scan must contain
 * every expected field of the CheckQRData as a substring, at any position and in any order. A
 * match stores the scan in ScannedQR and closes the window with true; otherwise the box is cleared
 * for a rescan.
 */
using System;
using System.Windows;
using System.Windows.Input;
using TorvoRix;

namespace UWBLaserMarkingKr
{
    /// <summary>
    /// LabelCheckForm.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class LabelCheckForm : Window
    {
        private CheckQRData QRData;
        public string ScannedQR = null;

        public LabelCheckForm(CheckQRData qrData)
        {
            QRData = qrData;
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            txtInput.Focus();
        }

        private void txtInput_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // A field that is an empty string is found at index 0 in any input, so it never
                // blocks a match.
                if ((txtInput.Text.IndexOf(this.QRData.VendorCode) >= 0)
                && (txtInput.Text.IndexOf(this.QRData.ModelNo) >= 0)
                && (txtInput.Text.IndexOf(this.QRData.AlcCode) >= 0)
                && (txtInput.Text.IndexOf(this.QRData.EoNo) >= 0)
                && (txtInput.Text.IndexOf(this.QRData.Data5) >= 0)
                && (txtInput.Text.IndexOf(this.QRData.Special) >= 0)
                && (txtInput.Text.IndexOf(this.QRData.PCBABarcode) >= 0))
                {
                    this.ScannedQR = txtInput.Text;

                    Logger.Instance.Info("출력된 라벨과 스캔 값이 일치합니다.");
                    DialogResult = true;
                }
                else
                {
                    Logger.Instance.Warn("Barcode doesn't match!");
                    BKMessageBox.ShowDialog("Barcode doesn't match!");
                    txtInput.Text = "";
                }
            }
        }
    }
}
