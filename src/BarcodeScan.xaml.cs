/*
 * Validates a scanned process label against several production databases before a product may be
 * marked. When Enter is pressed, CheckBarcode splits the label and fills the shared modelInfo. It
 * then runs its checks in order: laser welding and leak test unless verification is skipped, the
 * RF result, the lot number, the comparison with the main window's first lot, the check for an
 * existing marking with optional re-input, and the EO/ALC lookup. The database helpers called
 * there each open a fresh connection into the shared sqlConnection field through ConnectDb and
 * close it before returning, so they must run one after another. GetProcessLabelData hands the
 * filled ModelInfo back.
 */
using TorvoRix;
using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace UWBLaserMarkingKr
{
    /// <summary>
    /// BarcodeScan.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class BarcodeScan : Window
    {
        /// <summary>
        /// Taken from Application.Current.MainWindow in the constructor; it supplies config,
        /// dbConf, the notice display, LotNo1st, AlreadyDonePlateAssy and the database status icon
        /// used throughout.
        /// </summary>
        private MainWindow mainWindow;
        private DBConf dbConf;
        /// <summary>
        /// Shared by all database helpers: ConnectDb replaces it with a new connection object on
        /// every call, and each helper closes it when done, so two helpers must never overlap.
        /// </summary>
        private SqlConnection sqlConnection;
        /// <summary>
        /// Set only when the user declines re-input of an already processed product, which lets a
        /// refusal be told apart from a failed check.
        /// </summary>
        public bool Canceled = false;
        /// <summary>
        /// Filled field by field during CheckBarcode; it is public so the owner of the dialog can
        /// read it after the window closes.
        /// </summary>
        public ModelInfo modelInfo;

        public BarcodeScan()
        {
            // The cast requires the application's main window to be a MainWindow; the database
            // settings are taken from it before the XAML is loaded.
            mainWindow = (MainWindow)Application.Current.MainWindow;
            dbConf = mainWindow.dbConf;
            InitializeComponent();
        }
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            txtBarcodeInput.Focus();
        }

        /// <summary>
        /// Copies the current modelInfo into the caller's variable; it is meaningful after the
        /// dialog returns true, since a failed scan can leave the fields partly filled.
        /// </summary>
        public void GetProcessLabelData(ref ModelInfo pData)
        {
            pData = modelInfo;
        }

        private void txtBarcode_KeyUp(object sender, KeyEventArgs e)
        {
            //Single Serial No Scan 용으로 변형

            if (e.Key == Key.Enter)
            {
                // Only Enter with non-empty text triggers validation. The box is cleared after
                // every attempt, pass or fail, so the next scan starts fresh; setting DialogResult
                // to true closes the window.
                if (txtBarcodeInput.Text != string.Empty)
                {
                    if (CheckBarcode() == true)
                        DialogResult = true;

                    txtBarcodeInput.Text = string.Empty;
                }
            }
        }

        /// <summary>
        /// Stops at the first failed check, showing the message both in a dialog and in the main
        /// window's notice area. Later steps depend on fields set earlier: GetEONo needs ModelNo
        /// from the split, and the lot comparison needs LotNo from GetLotNo.
        /// </summary>
        private bool CheckBarcode()
        {
            string barcodeInput = txtBarcodeInput.Text;
            Logger.Instance.Info("------------------------------------------\r\n\t" +
                                    "바코드 입력 : " + barcodeInput);

            // Fields are counted from zero, so in a label with eight or more fields ModelNo is the
            // second field, CarModel the fifth and Type the sixth.
            string[] barObj = barcodeInput.Split(';');

            // A label needs at least 8 semicolon-separated fields and 26 characters; fields 1, 4
            // and 5 and the first 26 characters are read below.
            if (barObj.Count() < 8 || barcodeInput.Length < 26)
            {
                BKMessageBox.ShowDialog("Please enter the correct label.");
                mainWindow.DisplayText(mainWindow.Notice, "Please enter the correct label.");
                return false;
            }

            // **DO NOT CHANGE VALUE**
            modelInfo.ProcessLabel = barcodeInput;
            modelInfo.ModelNo = barObj[1];
            modelInfo.CarModel = barObj[4];
            modelInfo.Type = barObj[5];

            // With hyphens removed, "AB-12-…" becomes "AB12…".
            modelInfo.PCBABarcode = barcodeInput.Substring(0, 26).Replace("-", "");

            // Passed by ref through every check; each failing helper overwrites it with its own
            // message, which is then displayed.
            string errorMsg = "";
            
            //DB 검사 진행 여부
            if (mainWindow.config.SkipVerifyResult == false)
            {
                //======================= Laser Welding ==================================
                if (!CheckLaserWelding(ref errorMsg))
                {
                    BKMessageBox.ShowDialog(errorMsg);
                    mainWindow.DisplayText(mainWindow.Notice, errorMsg);
                    return false;
                }

                //======================= Leak Test  ====================================
                if (!CheckLeakTest(ref errorMsg))
                {
                    BKMessageBox.ShowDialog(errorMsg);
                    mainWindow.DisplayText(mainWindow.Notice, errorMsg);
                    return false;
                }
                
            }

            //======================= UWB RF TEST =====
            bool uwbCheckResult = CheckUwbResult(ref errorMsg);

            // The RF query runs even when verification is skipped because it also fills SWVer,
            // HWVer, RF_SN, JigNo and EOLDate; only its pass/fail verdict is ignored in that case.
            if (mainWindow.config.SkipVerifyResult == false)
            {
                if (uwbCheckResult == false)
                {
                    BKMessageBox.ShowDialog(errorMsg);
                    mainWindow.DisplayText(mainWindow.Notice, errorMsg);
                    return false;
                }
            }

            //get lot no
            if (!GetLotNo(ref modelInfo, ref errorMsg))
            {
                BKMessageBox.ShowDialog(errorMsg);
                mainWindow.DisplayText(mainWindow.Notice, errorMsg);
                return false;
            }

            // Compare the Lot No with the first stored Lot No.
            if (mainWindow.LotNo1st != "" && mainWindow.LotNo1st != modelInfo.LotNo)
            {
                // An empty LotNo1st means no first lot is stored yet, so any lot is accepted;
                // otherwise the lot from GetLotNo must equal it exactly.
                BKMessageBox.ShowDialog("Lot No. doesn't match!");
                mainWindow.DisplayText(mainWindow.Notice, "Lot No. doesn't match!");
                return false;
            }


            //기존 라벨 출력 여부 체크
            int ret = CheckExistInLaserMarking(ref errorMsg);
            // Any of the three negative codes stops the scan with the helper's message; 0 falls
            // through to the EO lookup with nothing to do.
            if (ret == -1 || ret == -2 || ret == -3)
            {
                //db error
                BKMessageBox.ShowDialog(errorMsg);
                mainWindow.DisplayText(mainWindow.Notice, errorMsg);
                return false;
            }
            else if (ret == 0)
            {
                // no record
            }
            else if (ret == 1)
            {

                // With reprinting disabled, an already marked product is rejected with the
                // "already been made" message the existence check put into errorMsg.
                if (mainWindow.config.RePrintEnable == false)
                {
                    BKMessageBox.ShowDialog(errorMsg);
                    mainWindow.DisplayText(mainWindow.Notice, errorMsg);
                    return false;
                }

                // Yes flags AlreadyDonePlateAssy on the main window and continues to the EO
                // lookup; No sets Canceled and returns false without showing an error.
                if (BKMessageBox.ShowDialog("이미 처리된 제품입니다. 재투입 진행하시겠습니까?", BKMessageBox.MessageBoxButtonType.YesNo))
                {
                    mainWindow.DisplayText(mainWindow.Notice, "재투입 진행");
                    mainWindow.AlreadyDonePlateAssy = true;
                }
                else
                {
                    Canceled = true;
                    return false;
                }
            }

            //get eo no & alc code
            if (!GetEONo(ref errorMsg))
            {
                BKMessageBox.ShowDialog(errorMsg);
                mainWindow.DisplayText(mainWindow.Notice, errorMsg);
                return false;
            }


            return true;
        }

        /// <summary>
        /// Reads the label's flagged RF row from the UWB database and takes the production date as
        /// the lot number. It returns true only when the row exists and its result is PASS,
        /// compared after trimming and upper-casing; the lot number is still written when the
        /// result is a failure.
        /// </summary>
        private bool GetLotNo(ref ModelInfo modelInfo, ref string errorMsg)
        {
            bool ret = false;

            if (!ConnectDb(dbConf.UWBDB, ref errorMsg))
            {
                BKMessageBox.ShowDialog(errorMsg);
                Logger.Instance.Warn(errorMsg);
                mainWindow.SetIconDbStatus(2);
                return false;
            }
            else
            {
                mainWindow.SetIconDbStatus(1);
            }

            if (sqlConnection.State == System.Data.ConnectionState.Open)
            {
                string sqlStr;
                //입력한 barcode의 테이블 데이터 가져오기
                sqlStr = "select * from RF WHERE RF_Serial_No = @param1 and RF_FLAG ='1'";

                SqlCommand command = new SqlCommand();
                command.Connection = sqlConnection;
                command.CommandText = sqlStr;
                // The whole scanned label, not one of its split fields, is matched against
                // RF_Serial_No.
                command.Parameters.AddWithValue("@param1", modelInfo.ProcessLabel);

                try
                {
                    using (var reader = command.ExecuteReader())
                    {
                        if (reader.Read())
                        {
                            string production_date = reader["RF_Production_Date"].ToString().Trim();
                            if(reader["RF_Result"].ToString().Trim().ToUpper() =="PASS")
                            {
                                ret = true;
                            }
                            else
                            {
                                errorMsg = "EOL Result is fail";
                            }
                            
                            // Only the calendar date survives, formatted as yyyyMMdd, so all
                            // products with the same production day share one lot. A value
                            // DateTime.Parse cannot read throws into the catch below, which resets
                            // ret to false even after a PASS.
                            DateTime dtProds = DateTime.Parse(production_date);
                            modelInfo.LotNo = dtProds.ToString("yyyyMMdd");
                            Logger.Instance.Debug("RF_Production_Date : " + production_date);
                            Logger.Instance.Debug("lot No : " + modelInfo.LotNo);
                        }
                        else
                        {
                            errorMsg = "There is no EOL data matching the Serial_No!";
                            ret = false;
                        }
                    }
                }
                catch (Exception ex)
                {
                    errorMsg = "Failed to get EOL data! : " + ex.Message;
                    Logger.Instance.Error("DB execute error : " + command.CommandText + " " + ex.Message);
                    ret = false;
                }
            }

            // Reached on every path where the connection opened, including query failures, so the
            // connection is released before the next helper opens its own.
            sqlConnection.Close();

            return ret;
        }

        /// <summary>
        /// Passes only when the welding database holds a row for the label with result PASS and
        /// spare field '1'; the existence of any such row is enough, and no column is read.
        /// </summary>
        private bool CheckLaserWelding(ref string errorMsg)
        {
            bool ret = false;

            if (!ConnectDb(dbConf.LaserWeldingDB, ref errorMsg))
            {
                BKMessageBox.ShowDialog(errorMsg);
                Logger.Instance.Warn(errorMsg);
                mainWindow.SetIconDbStatus(2);
                return false;
            }
            if (sqlConnection.State == System.Data.ConnectionState.Open)
            {
                string sqlStr;
                //입력한 barcode의 라벨 데이터가 정상이고 Flag 가 1 인 라벨 가져오기

                sqlStr = "select * from Laser_Welding WHERE Laser_Welding_Label_Scan = @param1";
                sqlStr += " and Laser_Welding_Result = 'PASS' and Laser_Welding_Spare1 = '1'";
                SqlCommand command = new SqlCommand();
                command.Connection = sqlConnection;
                command.CommandText = sqlStr;
                command.Parameters.AddWithValue("@param1", modelInfo.ProcessLabel);

                try
                {
                    using (var reader = command.ExecuteReader())
                    {
                        if (reader.Read())
                        {
                            ret = true;
                        }
                        else
                        {
                            errorMsg = "There is no Laser Welding Result matching the product label!";
                            ret = false;
                        }
                    }
                }
                catch (Exception ex)
                {
                    errorMsg = "Failed to get Laser Welding Result!";
                    Logger.Instance.Error("DB execute error : " + command.CommandText + " : " + ex.Message);
                    ret = false;
                }
            }

            sqlConnection.Close();

            return ret;
        }

        /// <summary>
        /// Looks up the label's leak-test row with flag '1' and passes only if its result reads
        /// PASS after trimming and upper-casing. Unlike the welding check, a connection failure
        /// here does not change the status icon.
        /// </summary>
        private bool CheckLeakTest(ref string errorMsg)
        {
            bool ret = false;

            if (!ConnectDb(dbConf.LeakTestDB, ref errorMsg))
            {
                BKMessageBox.ShowDialog(errorMsg);
                Logger.Instance.Warn(errorMsg);
                return false;
            }
            if (sqlConnection.State == System.Data.ConnectionState.Open)
            {
                string sqlStr;
                //입력한 barcode의 라벨 데이터가 정상이고 Flag 가 1 인 라벨 가져오기
                sqlStr = "select * from Leak_Test where Leak_Test_Label_Scan = @param1 and Leak_Test_Flag='1'";

                SqlCommand command = new SqlCommand();
                command.Connection = sqlConnection;
                command.CommandText = sqlStr;
                command.Parameters.AddWithValue("@param1", modelInfo.ProcessLabel);
                try
                {
                    using (var reader = command.ExecuteReader())
                    {
                        if (reader.Read())
                        {
                            if (reader["Leak_Test_Result"].ToString().Trim().ToUpper() == "PASS")
                            {
                                ret = true;
                            }
                            else
                            {
                                errorMsg = "Leak Test Result is 'FAIL'!";
                                ret = false;
                            }
                        }
                        else
                        {
                            errorMsg = "There is no Leak Test Result matching the product label!";
                            ret = false;
                        }
                    }
                }
                catch (Exception)
                {
                    errorMsg = "Failed to get Leak Test Result!";
                    Logger.Instance.Error("DB execute error : " + command.CommandText);
                    ret = false;
                }
            }
            sqlConnection.Close();

            return ret;
        }

        /// <summary>
        /// Copies version, serial, jig and date fields from the flagged RF row into modelInfo
        /// whether or not the result passes, so CheckBarcode still has them when verification is
        /// skipped.
        /// </summary>
        private bool CheckUwbResult(ref string errorMsg)
        {
            bool ret = false;

            if (!ConnectDb(dbConf.UWBDB, ref errorMsg))
            {
                BKMessageBox.ShowDialog(errorMsg);
                Logger.Instance.Warn(errorMsg);
                return false;
            }
            if (sqlConnection.State == System.Data.ConnectionState.Open)
            {
                string sqlStr;
                //입력한 barcode의 라벨 데이터가 정상이고 Flag 가 1 인 라벨 가져오기
                sqlStr = "select * from RF WHERE RF_Serial_No = @param1 and RF_Flag='1' ";

                SqlCommand command = new SqlCommand();
                command.Connection = sqlConnection;
                command.CommandText = sqlStr;
                command.Parameters.AddWithValue("@param1", modelInfo.ProcessLabel);

                try
                {
                    using (var reader = command.ExecuteReader())
                    {
                        if (reader.Read())
                        {
                            //하나의 시리얼넘버 당 RF_Flag는 1
                            if (reader["RF_Result"].ToString().Trim() == "PASS")
                            {
                                // The comparison is trimmed but case-sensitive, unlike GetLotNo,
                                // so a result stored as "pass" fails here.
                                ret = true;
                            }
                            else
                            {
                                errorMsg = "EOL Result is not 'PASS'!";
                                ret = false;
                            }

                            modelInfo.SWVer = reader["RF_SW_Version_MCU"].ToString().Trim();
                            modelInfo.HWVer = reader["RF_HW_Version"].ToString().Trim();
                            modelInfo.RF_SN = reader["Traceability_Code_SN"].ToString().Trim();
                            modelInfo.JigNo = reader["RF_JIG_No"].ToString().Trim();
                            modelInfo.EOLDate = reader["RF_Production_Date"].ToString().Trim();

                            Logger.Instance.Debug("SW_Version : " + modelInfo.SWVer);
                            Logger.Instance.Debug("HW_Version : " + modelInfo.HWVer);
                            Logger.Instance.Debug("SN : " + modelInfo.RF_SN);
                            Logger.Instance.Debug("Production Date : " + modelInfo.EOLDate);
                            Logger.Instance.Debug("Jig No : " + modelInfo.JigNo);
                        }
                        else
                        {
                            errorMsg = "There is no EOL Result matching the barcode!";
                            ret = false;
                        }
                    }
                }
                catch (Exception ex)
                {
                    errorMsg = "Failed to get EOL Result! : " + ex.Message;
                    Logger.Instance.Error("DB execute error : " + command.CommandText + " " + ex.Message);
                    ret = false;
                }
            }
            sqlConnection.Close();

            return ret;
        }

        /// <summary>
        /// Builds a SQL Server connection string on port 1433 from dbConf and the given database
        /// name, and opens a new connection into sqlConnection. Any exception becomes a false
        /// return with a generic message; the log line records only the server and the database
        /// name.
        /// </summary>
        private bool ConnectDb(string dbName, ref string errorMsg)
        {
            string connectionString = string.Format("server = {0},1433; " +
                                                "uid = {1}; pwd = {2}; " +
                                                "database = {3}", dbConf.IP, dbConf.UserID, dbConf.Pwd, dbName);

            sqlConnection = new SqlConnection();
            sqlConnection.ConnectionString = connectionString;

            try
            {
                sqlConnection.Open();
            }
            catch (Exception)
            {
                errorMsg = "Failed to open DB!";
                Logger.Instance.Error("DB connecting error : server = " + dbConf.IP + ",1433; database = " + dbName);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Tells whether the label already has a passing laser-marking record, and reports a
        /// connection failure, a query failure or the lookup result as one integer code.
        /// </summary>
        private int CheckExistInLaserMarking(ref string errorMsg)
        {
            //return -1 : DB error
            //return -2 : query error
            //return -3 : DB connection error
            //return 0  : no record
            //return 1  : exist record

            int ret = -1;

            // A failed connection returns -3 at once; -1 is returned only if ConnectDb succeeded
            // but the connection is not open.
            if (!ConnectDb(dbConf.LaserMarkingDB, ref errorMsg))
            {
                BKMessageBox.ShowDialog(errorMsg);
                Logger.Instance.Warn(errorMsg);
                return -3;
            }

            if (sqlConnection.State == System.Data.ConnectionState.Open)
            {
                string sqlStr;
                sqlStr = "select * from Laser_Marking where Serial_No = @param1 and Laser_Result='PASS'";

                SqlCommand command = new SqlCommand();
                command.Connection = sqlConnection;
                command.CommandText = sqlStr;
                command.Parameters.AddWithValue("@param1", modelInfo.ProcessLabel);

                if (sqlConnection.State == System.Data.ConnectionState.Open)
                {
                    try
                    {
                        using (var reader = command.ExecuteReader())
                        {
                            if (reader.Read())
                            {
                                //exist record...
                                errorMsg = "This label has already been made!";
                                ret = 1;
                            }
                            else
                            {
                                ret = 0;
                            }
                        }
                    }
                    catch (Exception)
                    {
                        errorMsg = "Failed to get data from DB. \r\nPlease check laser marking table or fields.";
                        Logger.Instance.Error("DB execute error : " + command.CommandText);
                        ret = -2;
                    }
                    // Closing inside the open-state check covers the found, not-found and
                    // query-error paths alike.
                    sqlConnection.Close();
                }
            }
            return ret;
        }

        /// <summary>
        /// Looks up the EO number and ALC code for the label's ModelNo in the Model table, which is
        /// read from the database configured as LaserWeldingDB.
        /// </summary>
        private bool GetEONo(ref string errorMsg)
        {
            bool ret = false;
            if (!ConnectDb(dbConf.LaserWeldingDB, ref errorMsg))
            {
                BKMessageBox.ShowDialog(errorMsg);
                Logger.Instance.Warn(errorMsg);
                return false;
            }
            if (sqlConnection.State == System.Data.ConnectionState.Open)
            {
                string sqlStr;
                //Model should be checked from Model database
                sqlStr = "select * from Model WHERE Model_No = @param1";

                SqlCommand command = new SqlCommand();
                command.Connection = sqlConnection;
                command.CommandText = sqlStr;
                command.Parameters.AddWithValue("@param1", modelInfo.ModelNo);

                try
                {
                    using (var reader = command.ExecuteReader())
                    {
                        if (reader.Read())
                        {
                            modelInfo.EONo = reader["EO_No"].ToString().Trim();
                            modelInfo.ALCCode = reader["ALC_Code"].ToString().Trim();
                            ret = true;
                        }
                        else
                        {
                            errorMsg = "There is no EO No. matching the product label!";
                            ret = false;
                        }
                    }
                }
                catch (Exception ex)
                {
                    errorMsg = "Failed to get EO No.! : " + ex.Message;
                    Logger.Instance.Error("DB execute error : " + command.CommandText + " " + ex.Message);
                    ret = false;
                }
            }
            sqlConnection.Close();

            return ret;
        }

        /// <summary>
        /// Reads the UWB column of the first row of the "4M" table over whatever sqlConnection
        /// currently holds. It neither opens nor closes the connection, so it returns an empty
        /// string unless a connection is already open; a query error sets the message and also
        /// returns an empty string.
        /// </summary>
        private string Check4M(ref string errorMsg)
        {
            string dateCode = "";

            SqlCommand command = new SqlCommand();
            command.Connection = sqlConnection;
            command.CommandText = "select * from \"4M\"";

            if (sqlConnection.State == System.Data.ConnectionState.Open)
            {
                try
                {
                    using (var reader = command.ExecuteReader())
                    {
                        if (reader.Read())
                        {
                            dateCode = reader["UWB"].ToString().Trim();
                        }
                    }
                }
                catch (Exception)
                {
                    errorMsg = "Failed to get data from DB. \r\nPlease check '4M' table.";
                    Logger.Instance.Error("DB execute error : " + command.CommandText);
                }
            }
            return dateCode;
        }

        private void CloseDb()
        {
            sqlConnection.Close();
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            // Closing with false lets the owner of the dialog tell a user cancel from a successful
            // scan.
            DialogResult = false;
        }
    }
}
