/*
 * Drives a laser-marking station from a WPF window. It loads XML settings for the data-matrix
 * layout, the station and the database. When Start is pressed, a worker loop asks for a product
 * barcode, prepares the marker over a serial link, arms a DAQmx digital output for the operator,
 * polls the marker until it finishes or an input line drops, checks the mark with a camera dialog
 * and records the outcome in SQL Server. The worker touches controls only through
 * Dispatcher.Invoke helpers, so each UI step finishes before the loop continues. scannedData,
 * laserLabelData, checkQR, config, dbConf and the serialComm link are shared state that these
 * methods read and write in turn.
 */
using TorvoRix;
using NationalInstruments.DAQmx;
using System;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Threading;
using System.Xml;
using System.Xml.Serialization;
using UWBLaserMarkingKr.Properties;

namespace UWBLaserMarkingKr
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Config paths are built from Environment.CurrentDirectory, so they resolve against the
        /// process working directory at construction time, which need not be the executable's
        /// folder.
        /// </summary>
        public readonly string IDInfoFile = Environment.CurrentDirectory + @"\Config\Id.xml";
        public readonly string dbInfoFile = Environment.CurrentDirectory + @"\Config\db.xml";
        public readonly string ConfigFile = Environment.CurrentDirectory + @"\Config\Config.xml";
        public readonly string dataMatrixConfFile = Environment.CurrentDirectory + @"\Config\DataMatrixInfo.xml";
        /// <summary>
        /// Reset to false at the start of every DoWork cycle.
        /// </summary>
        public bool AlreadyDonePlateAssy = false;
        private bool bActivated;
        /// <summary>
        /// Replaced as a whole object each time ReadConfig deserializes Config.xml; supplies the
        /// COM port, baud rate, line number and the DAQmx input and output channel names used
        /// throughout the cycle.
        /// </summary>
        public Config config;
        public DataMatrixInfo dataMatrixInfo;
        public DBConf dbConf;
        public LoginInfo loginInfo;
        public LaserLabelData laserLabelData;
        /// <summary>
        /// Filled by the barcode dialog in each cycle; its fields feed the marker commands, the
        /// data-matrix string, the database row and the lot counters.
        /// </summary>
        public ModelInfo scannedData;
        /// <summary>
        /// Holds the expected data-matrix segments built by LabelDataSend and is handed to
        /// LabelCheckForm after a finished marking.
        /// </summary>
        public CheckQRData checkQR;
        public string DbName = "DB_HM";
        /// <summary>
        /// Empty until the first cycle of a session passes the jig scan and LaserStart; while it
        /// holds a lot number, later cycles skip both steps. Nothing in this file clears it again.
        /// </summary>
        public string LotNo1st = "";
        /// <summary>
        /// Single serial link to the marker. LaserStart, LaserCheck and LabelDataSend open it on
        /// demand, and the polling loop in DoWork reopens it when a status request gets no reply.
        /// </summary>
        private SerialComm serialComm = new SerialComm();
        /// <summary>
        /// Assigned only by ConnectDb; SaveToDb and GetLotTotalCount open their own local
        /// connections instead.
        /// </summary>
        private SqlConnection sqlConnection;

        /// <summary>
        /// Runs the assignment on the UI thread and blocks the caller until it is done, so DoWork
        /// can call it safely from its pool thread.
        /// </summary>
        public void DisplayText(TextBox textbox, string msg)
        {
            Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate { textbox.Text = msg; }));
        }

        /// <summary>
        /// Synchronous like DisplayText, so the worker loop stays paused until the operator closes
        /// the dialog.
        /// </summary>
        public void ShowMessageBox(string msg)
        {
            Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate { BKMessageBox.ShowDialog(msg); }));
        }

        /// <summary>
        /// DoWork uses this to lock Start while a run is in progress and to unlock it when the loop
        /// ends.
        /// </summary>
        public void SetButtonEnable(Button btn, bool bEnabled)
        {
            Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate { btn.IsEnabled = bEnabled; }));
        }

        public MainWindow()
        {
            InitializeComponent();

            Logger.Instance.Info("-------- 프로그램을 시작합니다 --------");
        }

        /// <summary>
        ///     Event raised when the window has loaded
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The data-matrix layout is mandatory: without it the process exits at once, before
            // any other setup.
            if (!ReadDataMatrixInfo())
            {
                BKMessageBox.ShowDialog("Failed to read data matrix info!");
                Environment.Exit(0);
            }

            // Status Result to throw message
            SetLableBackground(Result, Colors.Gainsboro, "");
            // loginInfo and config are read here before ReadConfig runs, so both must already be
            // assigned when the window loads.
            txtID.Text = loginInfo.ID;
            txtLineNo.Text = config.LineNo;

            // Reloads Config.xml and replaces config; a failure only shows a message and keeps the
            // previous object.
            ReadConfig();

            SystemCommands.MaximizeWindow(this);
        }

        private void Window_ContentRendered(object sender, EventArgs e)
        {
            // DB settings are read once the window has rendered; if they are missing the method
            // returns before the DAQ line is touched.
            if (!ReadDBInfo())
            {
                BKMessageBox.ShowDialog("DB information could not be found!");
                return;
            }

            Logger.Instance.Debug("output port : " + config.DaqOutputPort);
            Logger.Instance.Debug("input port : " + config.DaqInputPort);

            try
            {
                // Drives the output line low at startup, the same state the cycle returns to once
                // marking begins; DAQ errors are only logged and the window stays usable.
                using (NationalInstruments.DAQmx.Task digitalWriteTask = new NationalInstruments.DAQmx.Task())
                {
                    //Use one Digital i/o channels
                    digitalWriteTask.DOChannels.CreateChannel(config.DaqOutputPort, "", ChannelLineGrouping.OneChannelForAllLines);

                    //Write digital port data
                    DigitalSingleChannelWriter writer = new DigitalSingleChannelWriter(digitalWriteTask.Stream);
                    writer.WriteSingleSampleSingleLine(true, false);
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error("DAQ :" + ex.Message);
            }
        }

        private void Start_Click(object sender, RoutedEventArgs e)
        {
            // DoWork runs on a pool thread, so the long polling loop and its sleeps never block
            // the UI; every control access inside it goes through the Dispatcher.
            System.Threading.Tasks.Task task = new System.Threading.Tasks.Task(DoWork);
            task.Start();
        }
        private void DoWork()
        {
            // Start stays disabled until the loop exits through one of its break statements, after
            // which the last line re-enables it.
            SetButtonEnable(Start, false);

            // One pass per unit. The loop repeats only when the whole cycle succeeds through the
            // database upload and lot counts; a cancel, scan failure, marker or DAQ error, or
            // failed upload breaks out.
            while (true)
            {
                Thread.Sleep(200);
                AlreadyDonePlateAssy = false;

                // Status Result to throw message
                SetLableBackground(Result, Colors.Gainsboro, "");
                bool bResult = false;
                bool bCanceled = false;

                // 바코드 스캔을 위해 메인 윈도우에서 스캔 창을 생성
                this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate
                {
                    // The dialogs run inside one synchronous Invoke, so bResult, bCanceled and
                    // scannedData are set before the worker tests them below.
                    BarcodeScan barcodeScan = new BarcodeScan();
                    barcodeScan.Owner = this;
                    barcodeScan.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    barcodeScan.ShowDialog();

                    // DialogResult is a nullable bool; comparing it with true turns null into
                    // false.
                    bResult = barcodeScan.DialogResult == true;
                    bCanceled = barcodeScan.Canceled;

                    if (bResult)
                    {
                        // scannedData is passed by ref, so the dialog can replace the object as
                        // well as fill it.
                        barcodeScan.GetProcessLabelData(ref scannedData);

                        // First unit of a session: the jig barcode is taken and the marker program
                        // for the scanned model is loaded before any marking.
                        if (LotNo1st == "")
                        {
                            JigBarcodeScan jigBarcodeScan = new JigBarcodeScan(this);
                            jigBarcodeScan.Owner = this;
                            jigBarcodeScan.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                            jigBarcodeScan.ShowDialog();

                            // Closing the jig dialog without success counts as a cancel, so the
                            // worker ends quietly with a gray result instead of NG.
                            if (jigBarcodeScan.DialogResult != true)
                            {
                                bResult = false;
                                bCanceled = true;
                                // This return leaves only the Invoke delegate, not DoWork; the
                                // flags set just above make the worker break out after Invoke
                                // returns.
                                return;
                            }

                            string errorMsg = "";
                            // LaserStart checks the marker status, opens the model's .lws program
                            // and confirms the loaded file. Its error text is shown in Notice, and
                            // the cycle ends as a cancel.
                            if (!LaserStart(ref errorMsg))
                            {
                                this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate
                                {
                                    Notice.Text = errorMsg;
                                }));

                                bResult = false;
                                bCanceled = true;
                                return;
                            }

                            // Set only after LaserStart succeeds, so a failed start makes the next
                            // Start press repeat the jig scan. The Lot box filled next shows this
                            // first lot number rather than the current unit's.
                            LotNo1st = scannedData.LotNo;
                        }

                        // 바코드 라벨 데이터를 각 텍스트 박스에 뿌려준다
                        txtLotNo.Text = LotNo1st;
                        // The text boxes are set directly because this code already runs inside
                        // the Invoke delegate on the UI thread.
                        txtCarModel.Text = scannedData.CarModel;
                        txtModelNo.Text = scannedData.ModelNo;
                        txtType.Text = scannedData.Type;
                        txtSerial.Text = scannedData.RF_SN;
                        txtHWVer.Text = scannedData.HWVer;
                        txtSWVer.Text = scannedData.SWVer;
                        txtEONo.Text = scannedData.EONo;


                    }
                }));


                // A cancelled scan resets the result label and ends the run without NG.
                if (!bResult)
                {
                    if (bCanceled)
                    {
                        SetLableBackground(Result, Colors.Gainsboro, "");
                        break;
                    }
                }

                // A scan that was neither accepted nor cancelled marks NG, blanks every data field
                // and ends the run.
                if (!bResult && !bCanceled)
                {
                    SetLableBackground(Result, Colors.Salmon, "NG");
                    this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate
                    {
                        txtLotNo.Text = "";
                        txtCarModel.Text = "";
                        txtModelNo.Text = "";
                        txtType.Text = "";
                        txtSerial.Text = "";
                        txtHWVer.Text = "";
                        txtSWVer.Text = "";
                        txtEONo.Text = "";
                        Notice.Text = "";
                    }));
                    break;
                }

                //바코딩 마킹
                string errorCode = "";
                // Repeats the status and loaded-file checks before each unit, so a marker that
                // changed program or state since LaserStart stops the run with its reply shown in
                // Notice.
                if (!LaserCheck(ref errorCode))
                {
                    DisplayText(Notice, errorCode);
                    break;
                }


                //자료설정  LabelDataSend
                if (!LabelDataSend(ref errorCode))
                {
                    DisplayText(Notice, errorCode);
                    break;
                }

                // Reached only after LabelDataSend has pushed every variable field to the marker;
                // the next steps arm the operator switches.
                DisplayText(Notice, "Push the two hand control switches.");

                Logger.Instance.Debug("output port : " + config.DaqOutputPort);
                Logger.Instance.Debug("input port : " + config.DaqInputPort);

                //GPIO에 신호를 보낸다
                try
                {
                    // Drives the output line high, together with the prompt to press the two-hand
                    // switches; a write error is only logged and the cycle still goes on to
                    // polling.
                    using (NationalInstruments.DAQmx.Task digitalWriteTask = new NationalInstruments.DAQmx.Task())
                    {
                        //Use one Digital i/o channels
                        digitalWriteTask.DOChannels.CreateChannel(config.DaqOutputPort, "", ChannelLineGrouping.OneChannelForAllLines);

                        //Write digital port data
                        DigitalSingleChannelWriter writer = new DigitalSingleChannelWriter(digitalWriteTask.Stream);
                        writer.WriteSingleSampleSingleLine(true, true);

                        Logger.Instance.Debug("output port set high");
                    }
                }
                catch (Exception ex)
                {
                    Logger.Instance.Error("DAQ write " + ex.Message);
                }

                // The input task stays open for the whole polling loop and is disposed after it;
                // if the channel cannot be created, the run ends before any polling.
                NationalInstruments.DAQmx.Task digitalReadTask = new NationalInstruments.DAQmx.Task();
                DigitalSingleChannelReader reader;
                try
                {
                    digitalReadTask.DIChannels.CreateChannel(config.DaqInputPort, "", ChannelLineGrouping.OneChannelForAllLines);

                    //Create a Digital Reader 
                    reader = new DigitalSingleChannelReader(digitalReadTask.Stream);
                }
                catch (Exception ex)
                {
                    Logger.Instance.Error("DAQ read " + ex.Message);
                    DisplayText(Notice, "DAQ read " + ex.Message);
                    digitalReadTask.Dispose();
                    break;
                }

                Logger.Instance.Debug("initializing input port ");

                string ScannedQR = "";

                // Marking state: -1 waiting for the marker to report busy, 1 marking in progress,
                // 0 finished, 2 stopped by the input line. Example: the replies STAT:OK,
                // STAT:BUSY, STAT:BUSY, STAT:OK move it through -1, 1, 1, 0.
                int MarkingResult = -1;
                while (true)
                {
                    // Polls about once per second: 200 ms for the reply plus 800 ms at the end of
                    // each pass. There is no time limit, so the loop waits as long as the operator
                    // takes to start marking.
                    serialComm.SendToLaserMarking("GT:STAT");
                    Thread.Sleep(200);
                    string response = serialComm.ReceiveToLaserMarking();
                    // An empty reply closes and reopens the port. If reopening fails, the loop
                    // ends with MarkingResult still -1 or 1, which the code below treats as a
                    // failed marking.
                    if (response == "")
                    {
                        serialComm.Close();
                        Thread.Sleep(500);
                        DisplayText(Notice, "설비가 응답하지 않습니다. 기존 connection을 끊고 재연결 시도합니다.");
                        if (!serialComm.Connect(config.COMMPORT, config.Baudrate, 1000))
                        {
                            DisplayText(Notice, "설비와 연결 실패!");
                            break;
                        }
                    }

                    // The first busy report shows the marker has started, so the output line is
                    // dropped once; later busy replies skip this block because the state is
                    // already 1.
                    if (response.IndexOf("STAT:BUSY") >= 0)
                    {
                        if (MarkingResult == -1)
                        {
                            //low
                            try
                            {
                                using (NationalInstruments.DAQmx.Task digitalWriteTask = new NationalInstruments.DAQmx.Task())
                                {
                                    //Use one Digital i/o channel
                                    digitalWriteTask.DOChannels.CreateChannel(config.DaqOutputPort, "", ChannelLineGrouping.OneChannelForAllLines);

                                    //Write digital port data
                                    DigitalSingleChannelWriter writer = new DigitalSingleChannelWriter(digitalWriteTask.Stream);
                                    // Same low write as at startup; a failure is logged and
                                    // marking is still counted as started.
                                    writer.WriteSingleSampleSingleLine(true, false);
                                }
                            }
                            catch (Exception ex)
                            {
                                Logger.Instance.Error("DAQ write low" + ex.Message);
                            }

                            DisplayText(Notice, "Marking in process..");
                            MarkingResult = 1;
                        }
                    }

                    if (MarkingResult == 1)
                    {
                        // Checked only once busy has been seen, so a STAT:OK before that just
                        // means the marker is still idle.
                        if (response.IndexOf("MS:OK") >= 0 || response.IndexOf("STAT:OK") >= 0)
                        {
                            DisplayText(Notice, "Marking end.");
                            MarkingResult = 0;
                            Thread.Sleep(200);

                            break;
                        }
                    }

                    if (MarkingResult == 1)
                    {
                        // The input lines are sampled only while marking is in progress, and every
                        // sample is logged line by line.
                        bool[] digitalData = reader.ReadSingleSampleMultiLine();

                        string logstr = "";
                        for (int i = 0; i < digitalData.Count(); i++)
                        {
                            logstr += digitalData[i].ToString() + " ";
                        }
                        Logger.Instance.Debug(config.DaqInputPort + " : " + logstr);

                        if (digitalData[0] == false)
                        {
                            ShowMessageBox("Emergency stop!\r\nPlease clearing the error and restart.");
                            DisplayText(Notice, "Emergency stop!");
                            SetLableBackground(Result, Colors.Salmon, "NG");
                            MarkingResult = 2;
                            break;
                        }
                    }

                    // With the 200 ms wait after each request, this sets the polling period to
                    // about one second.
                    Thread.Sleep(800);
                }
                // Disposed on every exit from the polling loop, because each break above leads
                // here.
                digitalReadTask.Dispose();


                ////////////////////DB저장
                string QRScanResult = "FAIL";
                // Defaults for the database row: both checks fail with code E02 unless a branch
                // below changes them.
                string MarkingCheckResult = "FAIL";
                string error_code = "E02";
                // Marking finished: the camera dialog reads the mark, and only a true result from
                // it gives QR PASS and code E00; otherwise the row keeps QR FAIL and E02.
                if (MarkingResult == 0)
                { // 바코드 마크 성공
                    MarkingCheckResult = "PASS";
                    // 마킹 성공한 후에는 카메라로 마킹 리딩

                    LabelCheckForm labelChackForm = null;

                    bool chkResult = false;
                    // ScannedQR receives the camera text here, while the row saved below takes the
                    // generated data-matrix string from laserLabelData.
                    this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate
                    {
                        labelChackForm = new LabelCheckForm(checkQR);
                        labelChackForm.Owner = this;
                        labelChackForm.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                        labelChackForm.ShowDialog();
                        chkResult = (bool)labelChackForm.DialogResult;
                        ScannedQR = labelChackForm.ScannedQR;
                    }));

                    if (chkResult)
                    {
                        QRScanResult = "PASS";
                        error_code = "E00";
                    }

                }
                else if (MarkingResult == 2)
                {
                    // Emergency stop: marking FAIL with code E01, and the row is still saved.
                    MarkingCheckResult = "FAIL";
                    error_code = "E01";
                }
                else
                {
                    // State -1 or 1 means the serial link was lost before an outcome; the run ends
                    // here and nothing is written to the database.
                    MarkingCheckResult = "FAIL";
                    ShowMessageBox("Laser marking is failed!");
                    DisplayText(Notice, "Laser marking is failed! : ");
                    SetLableBackground(Result, Colors.Salmon, "NG");
                    break;
                }

                string resultMsg = "";
                // Inserts or updates a row keyed on the unit's ProcessLabel; on failure the
                // message is shown and the run stops.
                if (!SaveToDb(laserLabelData.QRDataMatrix, QRScanResult, MarkingCheckResult, error_code, ref resultMsg))
                {
                    ShowMessageBox(resultMsg);
                    DisplayText(Notice, resultMsg);
                    SetLableBackground(Result, Colors.Salmon, "NG");
                    break;
                }
                else
                {
                    DisplayText(Notice, "DB Upload completed.");
                    SetLableBackground(Result, Colors.MediumSeaGreen, "OK");
                    // Lot counts are read only after a successful save, so they include the row
                    // just written.
                    if (!GetLotTotalCount(ref resultMsg))
                    {
                        ShowMessageBox(resultMsg);
                        break;
                    }

                    DisplayText(txtLotTotal, laserLabelData.LotTotalCount.ToString());
                    DisplayText(txtPassCount, laserLabelData.LotPassCount.ToString());
                    DisplayText(txtFailCount, laserLabelData.LotFailCount.ToString());
                }
            }

            // Every break above lands here, so Start is enabled again whatever ended the run.
            SetButtonEnable(Start, true);
        }

        /// <summary>
        /// Builds the data-matrix payload and the matching check segments, then sends five fields
        /// to the marker. On failure, response carries the marker's reply, or a port message when
        /// the link cannot be opened, and DoWork shows it in Notice.
        /// </summary>
        private bool LabelDataSend(ref string response)
        {
            // Dots are removed from the software version; for example, "1.02" becomes "102".
            string swVersion = scannedData.SWVer.Replace(".", "");
            // The first six characters of RF_SN form the date field; a serial shorter than six
            // characters makes Substring throw ArgumentOutOfRangeException.
            string date = scannedData.RF_SN.Substring(0, 6);

            laserLabelData.Serial = scannedData.RF_SN;

            // Each segment is a one- or two-character identifier followed by its value, with group
            // separators between segments. Example with VendorCode "K1" and ModelNo "M9": HEADER,
            // then "VK1", GS, "PM9", GS and so on.
            string dataMatrixText = DataMatrix.HEADER;    // [)>06

            dataMatrixText += "V" + dataMatrixInfo.VendorCode + DataMatrix.SEPERATOR;
            dataMatrixText += "P" + scannedData.ModelNo + DataMatrix.SEPERATOR;
            dataMatrixText += "S" + scannedData.ALCCode + DataMatrix.SEPERATOR;
            dataMatrixText += "E" + scannedData.EONo + DataMatrix.SEPERATOR;
            // The T segment runs straight into the A segment with no separator, so date, 4M code
            // and serial form one segment; checkQR.Data5 mirrors this.
            dataMatrixText += "T" + date + dataMatrixInfo._4M;
            dataMatrixText += "A" + laserLabelData.Serial + DataMatrix.SEPERATOR;


            dataMatrixText += "1A" + dataMatrixInfo.SpecialInfo + swVersion + DataMatrix.SEPERATOR;
            // Hyphens are stripped from the PCBA barcode; for example, "AB-12-34" gives the
            // segment "CAB1234".
            dataMatrixText += "C" + scannedData.PCBABarcode.Replace("-", "") + DataMatrix.TRAILER;

            laserLabelData.QRDataMatrix = dataMatrixText;

            laserLabelData.QRCodeString = dataMatrixText;

            // Each check field equals one separator-delimited segment of dataMatrixText, without
            // the header or the separators.
            checkQR.VendorCode = "V" + dataMatrixInfo.VendorCode;
            checkQR.ModelNo = "P" + scannedData.ModelNo;
            checkQR.AlcCode = "S" + scannedData.ALCCode;
            checkQR.EoNo = "E" + scannedData.EONo;
            checkQR.Data5 = "T" + date + dataMatrixInfo._4M + "A" + laserLabelData.Serial;
            checkQR.Special = "1A" + dataMatrixInfo.SpecialInfo + swVersion;
            checkQR.PCBABarcode = "C" + scannedData.PCBABarcode.Replace("-", "");

            // Reconnects if needed; a failed Connect leaves the port closed, and the else branch
            // reports it.
            if (!serialComm.IsOpen())
            {
                serialComm.Connect(config.COMMPORT, config.Baudrate, 1000);
            }

            if (serialComm.IsOpen())
            {
                string carModelHWSW = scannedData.CarModel + " / " + scannedData.HWVer + " / " + scannedData.SWVer;

                // Each command has the form DS:0:field:value and must get a reply containing DS:OK
                // before the next one is sent. The first refusal stops the sequence and leaves the
                // remaining fields unsent.
                serialComm.SendToLaserMarking("DS:0:Datamatrix:" + dataMatrixText);
                Thread.Sleep(100);
                response = serialComm.ReceiveToLaserMarking();
                if (response.IndexOf("DS:OK") < 0)
                {
                    return false;
                }

                Thread.Sleep(100);
                serialComm.SendToLaserMarking("DS:0:PartNo:" + scannedData.ModelNo);
                Thread.Sleep(100);
                response = serialComm.ReceiveToLaserMarking();
                if (response.IndexOf("DS:OK") < 0)
                {
                    return false;
                }

                Thread.Sleep(100);
                serialComm.SendToLaserMarking("DS:0:CAR_HW_SW:" + carModelHWSW);
                Thread.Sleep(100);
                response = serialComm.ReceiveToLaserMarking();
                if (response.IndexOf("DS:OK") < 0)
                {
                    return false;
                }

                Thread.Sleep(100);
                serialComm.SendToLaserMarking("DS:0:Serial:" + laserLabelData.Serial);
                Thread.Sleep(100);
                response = serialComm.ReceiveToLaserMarking();
                if (response.IndexOf("DS:OK") < 0)
                {
                    return false;
                }

                Thread.Sleep(100);
                serialComm.SendToLaserMarking("DS:0:PRITEVIKCode:" + scannedData.ALCCode);
                Thread.Sleep(100);
                response = serialComm.ReceiveToLaserMarking();
                if (response.IndexOf("DS:OK") < 0)
                {
                    return false;
                }

                // All five fields were acknowledged by the marker.
                return true;
            }
            else
            {
                response = "Comm port cannot open!";
                return false;
            }
        }

        /// <summary>
        /// Prepares the marker for a new lot. The status must report STAT:OK, FO opens the model's
        /// program, the status is checked again, and GT:FILE must name the same file. An empty
        /// reply at any step becomes "Time out!"; any other reply is passed back as the error.
        /// </summary>
        private bool LaserStart(ref string error)
        {
            if (config.COMMPORT == "")
            {
                error = "Set COM port, please";
                return false;
            }
            if (!serialComm.IsOpen())
            {
                serialComm.Connect(config.COMMPORT, config.Baudrate, 1000);
            }
            if (!serialComm.IsOpen())
            {
                error = "COMM OPEN ERROR";
                return false;
            }

            // Each request waits 200 ms before reading the reply, and the exchange is echoed in
            // Notice.
            serialComm.SendToLaserMarking("GT:STAT");
            DisplayText(Notice, ">> GT:STAT");

            Thread.Sleep(200);
            string receive = serialComm.ReceiveToLaserMarking();

            DisplayText(Notice, " << " + receive);

            if (receive.IndexOf("STAT:OK") < 0)
            {
                error = receive;

                if (receive == "")
                {
                    error = "Time out!";
                }
                return false;
            }

            Thread.Sleep(200);
            // Example: ModelNo "A100" sends "FO:A100.lws" and needs a reply containing "FO:OK".
            serialComm.SendToLaserMarking("FO:" + scannedData.ModelNo + ".lws");
            DisplayText(Notice, ">> FO:" + scannedData.ModelNo);

            Thread.Sleep(200);
            receive = serialComm.ReceiveToLaserMarking();

            DisplayText(Notice, " << " + receive);

            if (receive.IndexOf("FO:OK") < 0)
            {
                error = receive;

                if (receive == "")
                {
                    error = "Time out!";
                }
                return false;
            }

            Thread.Sleep(200);
            // Second status check, after the file has been opened.
            serialComm.SendToLaserMarking("GT:STAT");
            DisplayText(Notice, ">> GT:STAT");

            Thread.Sleep(200);
            receive = serialComm.ReceiveToLaserMarking();

            DisplayText(Notice, " << " + receive);

            if (receive.IndexOf("STAT:OK") < 0)
            {
                error = receive;

                if (receive == "")
                {
                    error = "Time out!";
                }
                return false;
            }

            Thread.Sleep(200);
            serialComm.SendToLaserMarking("GT:FILE");
            DisplayText(Notice, ">> GT:FILE");

            Thread.Sleep(200);
            receive = serialComm.ReceiveToLaserMarking();

            DisplayText(Notice, " << " + receive);

            // Example: for ModelNo "A100" the reply must contain "FILE:A100.lws", so a marker
            // still holding another model's program fails here.
            string waitstr = "FILE:" + scannedData.ModelNo + ".lws";

            if (receive.IndexOf(waitstr) < 0)
            {
                error = receive;

                if (receive == "")
                {
                    error = "Time out!";
                }
                return false;
            }
            return true;
        }

        /// <summary>
        /// Runs the same status and loaded-file checks as LaserStart but opens no file, and it runs
        /// before every unit. The marker's raw reply is returned as the error.
        /// </summary>
        private bool LaserCheck(ref string error)
        {
            if (config.COMMPORT == "")
            {
                error = "Set COM port, please";
                return false;
            }
            if (!serialComm.IsOpen())
            {
                serialComm.Connect(config.COMMPORT, config.Baudrate, 1000);
            }
            if (!serialComm.IsOpen())
            {
                error = "COMM OPEN ERROR";
                return false;
            }

            serialComm.SendToLaserMarking("GT:STAT");
            DisplayText(Notice, ">> GT:STAT");

            Thread.Sleep(200);
            string receive = serialComm.ReceiveToLaserMarking();

            DisplayText(Notice, " << " + receive);

            if (receive.IndexOf("STAT:OK") < 0)
            {
                error = receive;
                return false;
            }

            Thread.Sleep(200);
            serialComm.SendToLaserMarking("GT:FILE");
            DisplayText(Notice, ">> GT:FILE");

            Thread.Sleep(200);
            receive = serialComm.ReceiveToLaserMarking();

            DisplayText(Notice, " << " + receive);

            string waitstr = "FILE:" + scannedData.ModelNo + ".lws";

            if (receive.IndexOf(waitstr) < 0)
            {
                error = receive;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Opens its own connection, looks up a row whose Serial_No equals
        /// scannedData.ProcessLabel, then inserts or updates that row, so re-marking a unit
        /// overwrites its earlier row. The DB icon turns red on a failed open and green once the
        /// connection is open. The ScannedQR argument is stored in Laser_Label.
        /// </summary>
        public bool SaveToDb(string ScannedQR, string qrScanResult, string markingResult, string error_code, ref string errorMsg)
        {
            bool bRet = false;

            Logger.Instance.Info("Save to DB ... ");

            // Builds a SQL Server connection string on port 1433 from dbConf, using a SQL login
            // and the laser-marking database.
            string connectionString = String.Format("server = {0},1433; uid = {1}; pwd = {2}; database = {3}",
                dbConf.IP,
                dbConf.UserID,
                dbConf.Pwd,
                dbConf.LaserMarkingDB);

            SqlConnection conn = new SqlConnection();
            conn.ConnectionString = connectionString;
            try
            {
                conn.Open();
            }
            catch (Exception)
            {
                errorMsg = "Failed to open DB!";
                Logger.Instance.Error("DB connecting error : server = " + dbConf.IP + ", database = " + dbConf.LaserMarkingDB);
                SetIconDbStatus(2);
                return false;
            }


            bool bDataExist = false;
            // After a successful Open the state is Open, so this branch is the normal path.
            if (conn.State == ConnectionState.Open)
            {
                SetIconDbStatus(1);
                SqlCommand command = new SqlCommand();
                command.Connection = conn;
                // Only the existence of a row matters; the reader is closed before the insert or
                // update runs on the same connection.
                command.CommandText = "select * from Laser_Marking where Serial_No = @param1 ";
                command.Parameters.AddWithValue("@param1", scannedData.ProcessLabel);

                try
                {
                    using (SqlDataReader reader = command.ExecuteReader())
                    {
                        if (reader.Read())
                        {
                            bDataExist = true;
                        }
                    }
                }
                catch (Exception ex)
                {
                    errorMsg = "Failed to get data from DB. \r\nPlease check DB table or fields. " + ex.Message;
                    Logger.Instance.Error("DB execute error : " + command.CommandText);
                    conn.Close();
                    return bRet;
                }

                // The connection is closed after either branch; InsertDb and UpdateDb catch their
                // own errors and report them through errorMsg.
                if (!bDataExist)
                {
                    Logger.Instance.Debug("insert data ... ");
                    if (!InsertDb(conn, ScannedQR, qrScanResult, markingResult, error_code, ref errorMsg))
                    {
                        Logger.Instance.Error(errorMsg);
                    }
                    else
                    {
                        bRet = true;
                    }
                }
                else
                {
                    Logger.Instance.Debug("update data ... ");
                    if (!UpdateDb(conn, ScannedQR, qrScanResult, markingResult, error_code, ref errorMsg))
                    {
                        Logger.Instance.Error(errorMsg);
                    }
                    else
                    {
                        bRet = true;
                    }
                }

                conn.Close();
            }

            return bRet;
        }

        /// <summary>
        /// Inserts one row for the current unit from scannedData, loginInfo and config plus the
        /// given results. If the insert reports a row count other than 1, it retries up to three
        /// more times, reopening the connection first if it is no longer open. An exception ends
        /// the attempts and fills errorMsg.
        /// </summary>
        private bool InsertDb(SqlConnection sqlConnection, string ScannedQR, string qrScanResult, string markingResult, string error_code, ref string errorMsg)
        {
            bool bRet = false;
            //***INSERT***//
            SqlCommand command = new SqlCommand();
            command.Connection = sqlConnection;
            command.CommandText = "insert into Laser_Marking(Maker,Model, Model_No,Product_Type, Lot_No, Serial_No, Laser_Date, Laser_Operator,Laser_SN, SW_Version, HW_Version,Line_No,Laser_Label , Laser_Label_Scan, Laser_Result,Laser_Error_Code)  values (@param1,@param2,@param3, @param4, @param5, @param6, @param7, @param8, @param9,@param10, @param11, @param12,@param13, @param14,@param15, @param16)";
            command.Parameters.AddWithValue("@param1", "PRITEVIK");
            command.Parameters.AddWithValue("@param2", scannedData.CarModel);
            command.Parameters.AddWithValue("@param3", scannedData.ModelNo);
            command.Parameters.AddWithValue("@param4", scannedData.Type);
            command.Parameters.AddWithValue("@param5", scannedData.LotNo);
            command.Parameters.AddWithValue("@param6", scannedData.ProcessLabel);
            // The timestamp is stored as text with a 24-hour clock and en-US culture; for example,
            // 2:05:07 PM becomes "14:05:07" in the time part.
            command.Parameters.AddWithValue("@param7", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.CreateSpecificCulture("en-US")));
            command.Parameters.AddWithValue("@param8", loginInfo.ID);
            command.Parameters.AddWithValue("@param9", scannedData.RF_SN);
            command.Parameters.AddWithValue("@param10", scannedData.SWVer);
            command.Parameters.AddWithValue("@param11", scannedData.HWVer);
            command.Parameters.AddWithValue("@param12", config.LineNo);
            command.Parameters.AddWithValue("@param13", ScannedQR);
            command.Parameters.AddWithValue("@param14", qrScanResult);
            command.Parameters.AddWithValue("@param15", markingResult);
            command.Parameters.AddWithValue("@param16", error_code);


            try
            {
                // ExecuteNonQuery returns the number of affected rows; exactly 1 counts as
                // success.
                int result = command.ExecuteNonQuery();
                if (result == 1)
                {
                    bRet = true;
                    Logger.Instance.Info("DB에 저장 성공");
                }
                else
                {
                    Logger.Instance.Warn("execute returned " + result);
                    Logger.Instance.Info("DB 저장 재시도 ...1");

                    if (command.Connection.State != ConnectionState.Open)
                    {
                        Logger.Instance.Info("DB를 재연결합니다.");
                        sqlConnection.Open();
                    }

                    result = command.ExecuteNonQuery();
                    Logger.Instance.Info("DB 저장 재시도 결과 : " + result);
                    if (result == 1)
                    {
                        bRet = true;
                    }
                    else
                    {
                        Logger.Instance.Info("DB 저장 재시도 ...2");
                        Logger.Instance.Warn("execute returned " + result);

                        if (command.Connection.State != ConnectionState.Open)
                        {
                            Logger.Instance.Info("DB를 재연결합니다.");
                            sqlConnection.Open();
                        }

                        result = command.ExecuteNonQuery();
                        Logger.Instance.Info("DB 저장 재시도 결과 : " + result);
                        if (result == 1)
                        {
                            bRet = true;
                        }
                        else
                        {
                            Logger.Instance.Info("DB 저장 재시도 ...3");
                            Logger.Instance.Warn("execute returned " + result);

                            if (command.Connection.State != ConnectionState.Open)
                            {
                                Logger.Instance.Info("DB를 재연결합니다.");
                                sqlConnection.Open();
                            }

                            result = command.ExecuteNonQuery();
                            Logger.Instance.Info("DB 저장 재시도 결과 : " + result);
                            if (result == 1)
                            {
                                bRet = true;
                            }
                            else
                            {
                                BKMessageBox.ShowDialog("D/B Uploading is failed!");
                                bRet = false;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception from any attempt, including a failed reopen, lands here and the
                // method returns false.
                errorMsg = "Failed to get data from DB. \r\nPlease check DB table or fields. " + ex.Message;
                Logger.Instance.Error("DB execute error : " + command.CommandText);
            }

            return bRet;
        }

        /// <summary>
        /// Overwrites every column of the rows whose Serial_No equals ProcessLabel inside a
        /// transaction. The transaction commits after the command runs and rolls back on an
        /// exception.
        /// </summary>
        private bool UpdateDb(SqlConnection sqlConnection, string ScannedQR, string qrScanResult, string markingResult, string error_code, ref string errorMsg)
        {
            bool bRet = false;
            SqlTransaction transaction;
            transaction = sqlConnection.BeginTransaction();
            //***UPDATE***//
            SqlCommand command = new SqlCommand();
            command.Connection = sqlConnection;
            command.Transaction = transaction;
            // @param6 and @param17 both take ProcessLabel, so the key column is rewritten with its
            // own value.
            command.CommandText = "update Laser_Marking set Maker=@param1,Model=@param2, Model_No=@param3,Product_Type=@param4, Lot_No=@param5, Serial_No=@param6, Laser_Date= @param7, Laser_Operator=@param8,Laser_SN=@param9, SW_Version=@param10, HW_Version=@param11,Line_No=@param12,Laser_Label =@param13, Laser_Label_Scan=@param14, Laser_Result=@param15, Laser_Error_Code=@param16 where Serial_No = @param17 ";
            command.Parameters.AddWithValue("@param1", "PRITEVIK");
            command.Parameters.AddWithValue("@param2", scannedData.CarModel);
            command.Parameters.AddWithValue("@param3", scannedData.ModelNo);
            command.Parameters.AddWithValue("@param4", scannedData.Type);
            command.Parameters.AddWithValue("@param5", scannedData.LotNo);
            command.Parameters.AddWithValue("@param6", scannedData.ProcessLabel);
            command.Parameters.AddWithValue("@param7", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.CreateSpecificCulture("en-US")));
            command.Parameters.AddWithValue("@param8", loginInfo.ID);
            command.Parameters.AddWithValue("@param9", scannedData.RF_SN);
            command.Parameters.AddWithValue("@param10", scannedData.SWVer);
            command.Parameters.AddWithValue("@param11", scannedData.HWVer);
            command.Parameters.AddWithValue("@param12", config.LineNo);
            command.Parameters.AddWithValue("@param13", ScannedQR);
            command.Parameters.AddWithValue("@param14", qrScanResult);
            command.Parameters.AddWithValue("@param15", markingResult);
            command.Parameters.AddWithValue("@param16", error_code);
            command.Parameters.AddWithValue("@param17", scannedData.ProcessLabel);

            try
            {
                // Commit follows any command that did not throw; zero matched rows still commits
                // and returns true.
                command.ExecuteNonQuery();
                transaction.Commit();
                Logger.Instance.Debug("Updated successfully.");
                bRet = true;
            }
            catch (Exception ex)
            {
                transaction.Rollback();
                errorMsg = "Failed to update Laser_Marking! : " + ex.Message;
                Logger.Instance.Debug(errorMsg);
            }

            return bRet;
        }
        /// <summary>
        /// Reads the total, PASS and FAIL counts for scannedData.LotNo with three queries on one
        /// connection and stores them in laserLabelData. Any failing query closes the connection
        /// and returns false with errorMsg set.
        /// </summary>
        private bool GetLotTotalCount(ref string errorMsg)
        {
            Logger.Instance.Info("Get count ");

            string connectionString = String.Format("server = {0},1433; uid = {1}; pwd = {2}; database = {3}",
                dbConf.IP,
                dbConf.UserID,
                dbConf.Pwd,
                dbConf.LaserMarkingDB);

            SqlConnection conn = new SqlConnection();
            conn.ConnectionString = connectionString;
            try
            {
                conn.Open();
            }
            catch (Exception)
            {
                errorMsg = "Failed to open DB!";
                Logger.Instance.Error("DB connecting error : server = " + dbConf.IP + ", database = " + dbConf.LaserMarkingDB);
                return false;
            }

            if (conn.State == ConnectionState.Open)
            {
                SqlCommand command = new SqlCommand();
                command.Connection = conn;
                // COUNT skips the NULLs that CASE yields for other lots, so this counts matching
                // rows across the whole table; with rows for lots L1, L1 and L2 and parameter L1,
                // the result is 2.
                command.CommandText = "SELECT COUNT(CASE WHEN Lot_No = @param1 THEN 1 END) FROM Laser_Marking";
                // A null lot number is sent as an empty string.
                command.Parameters.AddWithValue("@param1", scannedData.LotNo ?? "");
                SetIconDbStatus(1);

                try
                {
                    using (SqlDataReader reader = command.ExecuteReader())
                    {
                        if (reader.Read())
                        {
                            laserLabelData.LotTotalCount = reader.GetInt32(0);

                            Logger.Instance.Info("total count " + laserLabelData.LotTotalCount.ToString());
                        }
                    }
                }
                catch (Exception ex)
                {
                    errorMsg = "Failed to get total count : " + ex.Message;
                    Logger.Instance.Warn(errorMsg);
                    conn.Close();
                    return false;
                }

                command = new SqlCommand();
                command.Connection = conn;
                // Rows whose Laser_Result is neither PASS nor FAIL count toward the total only.
                command.CommandText = "SELECT COUNT(CASE WHEN Lot_No = @param1 and Laser_Result='PASS' THEN 1 END) FROM Laser_Marking";
                command.Parameters.AddWithValue("@param1", scannedData.LotNo ?? "");
                SetIconDbStatus(1);

                try
                {
                    using (SqlDataReader reader = command.ExecuteReader())
                    {
                        if (reader.Read())
                        {
                            laserLabelData.LotPassCount = reader.GetInt32(0);

                            Logger.Instance.Info("pass count " + laserLabelData.LotPassCount.ToString());
                        }
                    }
                }
                catch (Exception ex)
                {
                    errorMsg = "Failed to get pass count : " + ex.Message;
                    Logger.Instance.Warn(errorMsg);
                    conn.Close();
                    return false;
                }

                command = new SqlCommand();
                command.Connection = conn;
                command.CommandText = "SELECT COUNT(CASE WHEN Lot_No = @param1 and Laser_Result='FAIL' THEN 1 END) FROM Laser_Marking";
                command.Parameters.AddWithValue("@param1", scannedData.LotNo ?? "");
                SetIconDbStatus(1);

                try
                {
                    using (SqlDataReader reader = command.ExecuteReader())
                    {
                        if (reader.Read())
                        {
                            laserLabelData.LotFailCount = reader.GetInt32(0);

                            Logger.Instance.Info("fail count " + laserLabelData.LotFailCount.ToString());
                        }
                    }
                }
                catch (Exception ex)
                {
                    errorMsg = "Failed to get fail count : " + ex.Message;
                    Logger.Instance.Warn(errorMsg);
                    conn.Close();
                    return false;
                }
                conn.Close();
            }

            return true;
        }
        /// <summary>
        /// Opens a connection to the named database and keeps it in the sqlConnection field, left
        /// open on success; an error gives a short message and a log line.
        /// </summary>
        private bool ConnectDb(string dbName, ref string errorMsg)
        {
            string connectionString = String.Format("server = {0},1433; uid = {1}; pwd = {2}; database = {3}",
                dbConf.IP,
                dbConf.UserID,
                dbConf.Pwd,
                dbName);

            sqlConnection = new SqlConnection();
            sqlConnection.ConnectionString = connectionString;
            try
            {
                sqlConnection.Open();
            }
            catch (Exception)
            {
                errorMsg = "Failed to open DB!";
                Logger.Instance.Error("DB connecting error : server = " + dbConf.IP + ", database = " + dbName);
                return false;
            }
            return true;
        }

        /// <summary>
        /// The option form opens only after the password window reports success. Config is reloaded
        /// afterwards, so changes apply to later cycles.
        /// </summary>
        private void Option_Click(object sender, RoutedEventArgs e)
        {
            PasswordWindow passwordWindow = new PasswordWindow();
            passwordWindow.Owner = this;
            passwordWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            passwordWindow.ShowDialog();

            if (passwordWindow.bSuccess)
            {
                OptionForm optForm = new OptionForm(this);
                optForm.Owner = this;
                optForm.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                optForm.ShowDialog();
                ReadConfig();
            }
        }

        /// <summary>
        ///     Sets the result label's background color
        /// </summary>
        private void SetLableBackground(Label component, System.Windows.Media.Color color, string text)
        {
            // The label is updated on the UI thread, and callers on the worker thread wait until
            // it is done.
            Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate
            {
                SolidColorBrush brush = new SolidColorBrush(color);

                component.Background = brush;
                component.Content = text;
            }));
        }

        /// <summary>
        /// Only enables or disables Start; it does not stop a run that is already in progress.
        /// </summary>
        public void SetActivate(bool bAct)
        {
            bActivated = bAct;
            if (bActivated)
            {
                Start.IsEnabled = true;
            }
            else
            {
                Start.IsEnabled = false;
            }
        }

        /// <summary>
        /// 0(gray) : unknown
        /// 1(green) : success to connect
        /// 2(red) : failed to connect
        /// </summary>
        /// <param name="status"></param>
        public void SetIconDbStatus(int status)
        {
            // Each icon resource is converted to a bitmap, saved as PNG into a memory stream and
            // decoded as a WPF BitmapFrame; any other status value leaves the image as it is.
            Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate
            {
                switch (status)
                {
                    case 0:
                        {
                            using (Bitmap bitmap = Properties.Resources.gray.ToBitmap())
                            {
                                MemoryStream memory = new MemoryStream();

                                bitmap.Save(memory, System.Drawing.Imaging.ImageFormat.Png);
                                ImgDBStatus.Source = System.Windows.Media.Imaging.BitmapFrame.Create(memory);
                            }
                        }
                        break;
                    case 1:
                        {
                            using (Bitmap bitmap = Properties.Resources.green.ToBitmap())
                            {
                                MemoryStream memory = new MemoryStream();

                                bitmap.Save(memory, System.Drawing.Imaging.ImageFormat.Png);
                                ImgDBStatus.Source = System.Windows.Media.Imaging.BitmapFrame.Create(memory);
                            }
                        }
                        break;
                    case 2:
                        {
                            using (Bitmap bitmap = Properties.Resources.red.ToBitmap())
                            {
                                MemoryStream memory = new MemoryStream();

                                bitmap.Save(memory, System.Drawing.Imaging.ImageFormat.Png);
                                ImgDBStatus.Source = System.Windows.Media.Imaging.BitmapFrame.Create(memory);
                            }
                        }
                        break;
                }
            }));

        }

        #region 데이터 읽기
        /// <summary>
        /// Deserializes DataMatrixInfo.xml. A missing file or a parse error shows a message and
        /// returns false, and Window_Loaded then exits the process.
        /// </summary>
        public bool ReadDataMatrixInfo()
        {
            if (File.Exists(dataMatrixConfFile))
            {
                try
                {
                    using (StreamReader objStreamReader = new StreamReader(dataMatrixConfFile))
                    {
                        XmlSerializer serializer = new XmlSerializer(typeof(DataMatrixInfo));
                        dataMatrixInfo = (DataMatrixInfo)serializer.Deserialize(objStreamReader);
                    }
                }
                catch (Exception)
                {
                    BKMessageBox.ShowDialog("Failed to read data matrix config.");
                    return false;
                }
            }
            else
            {
                BKMessageBox.ShowDialog("DataMatrixInfo file could not be found!");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Deserialization throws before the assignment, so on failure config keeps its previous
        /// value.
        /// </summary>
        public bool ReadConfig()
        {
            if (File.Exists(ConfigFile))
            {
                try
                {
                    using (StreamReader objStreamReader = new StreamReader(ConfigFile))
                    {
                        XmlSerializer serializer = new XmlSerializer(typeof(Config));
                        config = (Config)serializer.Deserialize(objStreamReader);
                    }
                }
                catch (Exception)
                {
                    BKMessageBox.ShowDialog("Failed to read config.");
                    return false;
                }
            }
            else
            {
                BKMessageBox.ShowDialog("Config file could not be found!");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Reads the DB settings by hand from the DBInfo root element; Addr, User and Pwd are
        /// required, and the database names are optional.
        /// </summary>
        public bool ReadDBInfo()
        {
            if (File.Exists(dbInfoFile))
            {
                XmlDocument xmlDoc = new XmlDocument();
                try
                {
                    xmlDoc.Load(dbInfoFile);

                    XmlNode root = xmlDoc.SelectSingleNode("/DBInfo");

                    if (root != null)
                    {
                        // Missing any required element returns false without touching dbConf.
                        if (root["Addr"] == null || root["User"] == null || root["Pwd"] == null)
                        {
                            return false;
                        }

                        dbConf.IP = root["Addr"].InnerText;
                        dbConf.UserID = root["User"].InnerText;
                        dbConf.Pwd = root["Pwd"].InnerText;
                        // Each missing optional element falls back to a built-in database name.
                        dbConf.LaserMarkingDB = root["LaserMarkingDB"] != null ? root["LaserMarkingDB"].InnerText : "DB_Assy_Laser_Marking";
                        dbConf.LaserWeldingDB = root["LaserWeldingDB"] != null ? root["LaserWeldingDB"].InnerText : "DB_Assy_Laser_welding";
                        dbConf.LeakTestDB = root["LeakTestDB"] != null ? root["LeakTestDB"].InnerText : "DB_Assy_Leak_test";
                        dbConf.UWBDB = root["UWBDB"] != null ? root["UWBDB"].InnerText : "DB_Renritec_DK2.0_UWB";
                        return true;
                    }
                }
                catch (Exception ex)
                {
                    Logger.Instance.Error("MainWindow:ReadDBInfo : " + ex.Message + " ---" + dbInfoFile);

                    return false;
                }
            }
            else
            {
                return false;
            }

            // Reached when the file loads but has no DBInfo root element.
            return false;
        }
        #endregion

        #region 프로그램 기본 구성 요소(상단, 좌측, 우측) 관련 함수

        /// <summary>
        ///     Event raised when the state of the window has changed
        /// </summary>
        private void Window_StateChanged(object sender, EventArgs e)
        {
            // Shows only the caption button that applies to the current window state.
            if (WindowState == WindowState.Maximized)
            {
                RestoreWindow.Visibility = Visibility.Visible;
                MaximizeWindow.Visibility = Visibility.Collapsed;
            }
            else
            {
                RestoreWindow.Visibility = Visibility.Collapsed;
                MaximizeWindow.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Window commands are always allowed.
        /// </summary>
        private void CommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e) => e.CanExecute = true;

        private void CommandBinding_Minimize(object sender, ExecutedRoutedEventArgs e) => SystemCommands.MinimizeWindow(this);

        private void CommandBinding_Maximize(object sender, ExecutedRoutedEventArgs e) => SystemCommands.MaximizeWindow(this);


        private void CommandBinding_Restore(object sender, ExecutedRoutedEventArgs e) => SystemCommands.RestoreWindow(this);

        private void CommandBinding_Close(object sender, ExecutedRoutedEventArgs e) => SystemCommands.CloseWindow(this);

        #endregion

        /// <summary>
        /// Control characters that frame the data-matrix payload built in LabelDataSend.
        /// </summary>
        public static class DataMatrix
        {
            /// <summary>
            /// Consists of "[)&gt;", the record separator U+001E, "06" and a group separator
            /// U+001D.
            /// </summary>
            public const string HEADER = "[)>\u001E06\u001D";
            /// <summary>
            /// Group separator U+001D, placed between segments.
            /// </summary>
            public const string SEPERATOR = "\u001D";
            public const string TRAILER = "";
        } //DataMatrix

        /// <summary>
        /// Drives the output line low on close, leaving the DAQ output in the same state as at
        /// startup; errors are only logged and closing goes ahead.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            try
            {
                using (NationalInstruments.DAQmx.Task digitalWriteTask = new NationalInstruments.DAQmx.Task())
                {
                    //Use one Digital i/o channels
                    digitalWriteTask.DOChannels.CreateChannel(config.DaqOutputPort, "", ChannelLineGrouping.OneChannelForAllLines);

                    //Write digital port data
                    DigitalSingleChannelWriter writer = new DigitalSingleChannelWriter(digitalWriteTask.Stream);
                    writer.WriteSingleSampleSingleLine(true, false);
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error("DAQ :" + ex.Message);
            }
        }
    }
}
