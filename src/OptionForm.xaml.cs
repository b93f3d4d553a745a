/*
 * Edits the login ID list and the configuration options. On load it reads the ID table from an XML
 * file, falling back to a table with one sysadmin entry. It fills the controls from the main
 * window's freshly reread config and the serial port names present. IDs are added or deleted in
 * memory only. Submit writes the ID table, then the options, and has the main window reload them;
 * Cancel writes nothing.
 */
using System;
using System.Data;
using System.IO;
using System.IO.Ports;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Xml.Serialization;

namespace UWBLaserMarkingKr
{
    /// <summary>
    /// OptionForm.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class OptionForm : Window
    {
        MainWindow mainWindow;
        /// <summary>
        /// The path is built from the current working directory, so it depends on where the process
        /// was started.
        /// </summary>
        public string IDInfoFile = Environment.CurrentDirectory + @"\Config\Id.xml";
        DataTable IdTable;
        Config config;
                       
        public OptionForm(MainWindow wnd)
        {
            mainWindow = wnd;
            this.InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                DataSet set = new DataSet();
                set.ReadXml(IDInfoFile);
                // Only the first table of the data set is used as the ID list.
                IdTable = set.Tables[0];
                DataView view = new DataView(IdTable);
                dataGridId.ItemsSource = view;
            }
            catch (Exception)
            {
                // If reading fails before a table exists, a table with ID and Level columns is
                // created and bound to the grid. In every failure case a sysadmin row with level
                // su is then added.
                if (IdTable == null)
                {
                    IdTable = new DataTable("Id");
                    IdTable.Columns.Add("ID");
                    IdTable.Columns.Add("Level");
                    dataGridId.ItemsSource = new DataView(IdTable);
                }
                var row = IdTable.NewRow();
                row["ID"] = "sysadmin";
                row["Level"] = "su";
                IdTable.Rows.Add(row);
            }

            // Rereads the config so the controls show the file's current contents. It keeps the
            // same object that SaveOption later changes and serializes.
            mainWindow.ReadConfig();
            config = mainWindow.config;
            UseDB.IsChecked = mainWindow.config.UseDB;
            txtLineNo.Text = mainWindow.config.LineNo;
            txtBaudrate.Text = mainWindow.config.Baudrate.ToString();
            txtDaqInput.Text = mainWindow.config.DaqInputPort;
            txtDaqOutput.Text = mainWindow.config.DaqOutputPort;
            chkSkipVerifyResult.IsChecked = mainWindow.config.SkipVerifyResult;
            chkRePrintLabel.IsChecked = mainWindow.config.RePrintEnable;

            DeviceList.Items.Clear();
            // Port names come from the system at load time; the saved port is then put in the
            // combo box text.
            foreach (string port in SerialPort.GetPortNames())
            {
                DeviceList.Items.Add(port);
            }
            DeviceList.Text = mainWindow.config.COMMPORT;
        }

        private void AddId_Click(object sender, RoutedEventArgs e)
        {
            DoAddId();
        }

        /// <summary>
        /// Copies the control values into the shared config, serializes it to the main window's
        /// config file, and reloads so the main window uses the saved values.
        /// </summary>
        private void SaveOption()
        {
            config.LineNo = txtLineNo.Text;
            config.UseDB = UseDB.IsChecked == true;
            config.COMMPORT = DeviceList.Text;            
            // An empty baud box becomes 115200; otherwise the text is parsed, and the preview
            // handler only lets digits in.
            config.Baudrate = txtBaudrate.Text == "" ? 115200 : int.Parse(txtBaudrate.Text);
            config.DaqOutputPort = txtDaqOutput.Text;
            config.DaqInputPort = txtDaqInput.Text;
            config.SkipVerifyResult = (bool)chkSkipVerifyResult.IsChecked;
            config.RePrintEnable = (bool)chkRePrintLabel.IsChecked;
            

            using (StreamWriter wr = new StreamWriter(mainWindow.ConfigFile))
            {
                XmlSerializer sz = new XmlSerializer(typeof(Config));
                sz.Serialize(wr, config);
            }

            mainWindow.ReadConfig();
        }
     
        private void DoAddId()
        {
            if (txtId.Text == "")
                return;

            // IDs must be exactly 8 characters; an empty box is ignored without a message.
            if (txtId.Text.Length != 8)
            {
                BKMessageBox.ShowDialog("ID must be entered in 8 digits!");
                return;
            }

            var row = IdTable.NewRow();
            row["ID"] = txtId.Text;
            // A checked su option gives level su; anything else gives user.
            row["Level"] = (bSu.IsChecked == true) ? "su" : "user";

            IdTable.Rows.Add(row);
            txtId.Text = "";
        }

        private void DeleteID_Click(object sender, RoutedEventArgs e)
        {
            DataRowView selected = dataGridId.SelectedItem as DataRowView;
            if (selected == null)
                return;

            // Refuses to remove the row whose ID matches the logged-in user.
            if (selected.Row["ID"].ToString() == mainWindow.loginInfo.ID)
            {
                BKMessageBox.ShowDialog("You cannot delete yourself!");
                return;
            }
            selected.Row.Delete();
        }

        private void Submit_Click(object sender, RoutedEventArgs e)
        {
            // The ID list is written before the options, and the form closes only after both
            // writes.
            IdTable.WriteXml(IDInfoFile);
            SaveOption();
            this.Close();
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void txtId_KeyUp(object sender, KeyEventArgs e)
        {
            if(e.Key == Key.Return)
            {
                DoAddId();
            }
        }

        /// <summary>
        /// Only the last character of the incoming text is checked; if it is not a digit, the input
        /// is cancelled.
        /// </summary>
        private void TextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            if (!Char.IsDigit(e.Text, e.Text.Length - 1))
            {
                e.Handled = true;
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

        private void CommandBinding_Close(object sender, ExecutedRoutedEventArgs e)
        {
            SystemCommands.CloseWindow(this);
        }
    }
}
