/*
 * Holds plain value-type records with public fields and no methods: a login ID, line and port
 * settings, database connection settings, a laser marking CheckQR response, model details, data
 * matrix parts, and lot counters with label strings.
 */
namespace UWBLaserMarkingKr
{
    public struct LoginInfo
    {
        public string ID;
    }

    /// <summary>
    /// Being a struct, every assignment or by-value pass copies all fields, so edits made to a copy
    /// leave the original unchanged.
    /// </summary>
    public struct Config
    {
        public string LineNo;
        public bool UseDB;
        public string COMMPORT;
        public int Baudrate;
        public string DaqInputPort;
        public string DaqOutputPort;
        public bool SkipVerifyResult;
        public bool RePrintEnable;
    }

    public struct DBConf
    {
        public string IP;
        public string UserID;
        public string Pwd;
        public string LaserMarkingDB;
        public string LaserWeldingDB;
        public string LeakTestDB;
        public string UWBDB;
    }

    // 레이저 마킹 CheckQR 응답 정보
    public struct CheckQRData{
        public string VendorCode;
        public string ModelNo;
        public string AlcCode;
        public string EoNo;
        public string Data5;
        public string Special;
        public string PCBABarcode;
    }

    public struct ModelInfo
    {
        public string PCBABarcode;
        public string CarModel;
        public string ModelNo;
        public string Type;
        public string LotNo;
        public string ProcessLabel;
        public string EOLDate;
        public string RF_SN;
        public string HWVer;
        public string SWVer;
        public string JigNo;
        public string EONo;
        public string ALCCode;
    }

    public struct DataMatrixInfo
    {
        public string VendorCode;
        public string _4M;
        public string SpecialInfo;
    }

    /// <summary>
    /// Unassigned counters default to 0 and strings to null, since struct fields take their type
    /// defaults.
    /// </summary>
    public struct LaserLabelData
    {
        public int LotTotalCount;
        public int LotPassCount;
        public int LotFailCount;
        public string Serial;
        public string QRDataMatrix;
        public string QRCodeString;
    }
}
