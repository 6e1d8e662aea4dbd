using DataManagerAPI.Service;
using DataManagerAPI.ViewModels;
using System.ComponentModel;

namespace DataManagerAPI.EnumItem
{
    public enum AggregationLevel
    {
        None = 0,
        Minutes = 1,
        Hours = 2,
        Days = 3,
        Weeks = 4,
        Months = 5,
        Years = 6
    }
    public enum AggregationStatusType
    {
        NotAvailable = 0,
        Complete = 2,
        PowerOff = 3,
        InsufficientHour = 4,
        CounterOffline = 5,
        WithoutCounter = 6,
    }
    public enum AnalyzeType
    {
        StepChange = 1,
        Spike = 2,
        SpaceOccupancyFold = 3,
        Discrepancy = 4,
        LowTraffic = 5,
        OccupancyQualityScore = 6,
        AggregationStatus = 7,
        MissingWifi = 8,
    }
    public enum AreaType
    {
        SiteEntrance = 1,
    }
    public enum BookingTypeEnum
    {
        [Description("Desk")]
        Desk = 1,

        [Description("Space")]
        Space = 2,
    }
    public enum BusDataPostProcessingStatus
    {
        Failed = 0,
        Success = 1
    }
    public enum DataCountMode
    {
        None = 0,
        All = 1,
        Visitor = 2,
        Visitor_Adult = 3,
        Visitor_Child = 4,
        Staff = 5,
    }
    public enum DataRetrievalDataSource
    {
        NOTSET = 0,
        MSSQL = 1,
        DRUID = 2,
    }

    public enum DataRetrievalDateGroup
    {
        HourGroup = 1,
        SelectedPeriod = 2,
    }
    public enum DataRetrievalGranularity
    {
        [Description("IOTDevice")]
        Camera = 1,

        [Description("Branch")]
        Branch = 2,

        [Description("Area")]
        Area = 3,

        [Description("Company")]
        Company = 4,

        [Description("Region")]
        Region = 5,

        [Description("MagicMirror")]
        MagicMirror = 6,

        [Description("SiteGroup")]
        SiteGroup = 7,
    }
    public enum DataRetrievalInterval
    {
        Hourly = 1,
        Daily = 2,
        Weekly = 3,
        Monthly = 4,
        Live = 5,
        Minute = 6,
        Minute15 = 7,
    }
    public enum DataRetrievalLevel
    {
        Camera = 1,
        Branch = 2,
        Area = 3,
        Company = 4,
        MagicMirrorDevice = 5,
        Product = 6,
        ProductCategory = 7,
        MarketingCampaign = 8,
        Bus = 9,
    }
    public enum DataSyncDataType
    {
        [Description("DeviceUsageConfiguration")]
        DeviceUsageConfiguration = 1,

        [Description("UpdateSite_SiteProfile")]
        UpdateSite_SiteProfile = 2,

        [Description("UpdateSite_BranchName")]
        UpdateSite_BranchName = 3,

        [Description("UpdateSite_BranchCode")]
        UpdateSite_BranchCode = 4,

        [Description("UpdateSite_CountryAbbr")]
        UpdateSite_CountryAbbr = 5,

        [Description("UpdateSite_Country")]
        UpdateSite_Country = 6,

        [Description("UpdateSite_TimeZone")]
        UpdateSite_TimeZone = 7,

        [Description("UpdateSite_SiteTag")]
        UpdateSite_SiteTag = 8,

        [Description("UpdateSite_DownloadSpeed")]
        UpdateSite_DownloadSpeed = 9,

        [Description("UpdateSite_UploadSpeed")]
        UpdateSite_UploadSpeed = 10,

        [Description("UpdateSite_VideoUploadStartTime")]
        UpdateSite_VideoUploadStartTime = 11,

        [Description("UpdateSite_VideoUploadEndTime")]
        UpdateSite_VideoUploadEndTime = 12,

        [Description("UpdateSite_MinDwellThreshold")]
        UpdateSite_MinDwellThreshold = 13,

        [Description("UpdateSite_MaxDwellThreshold")]
        UpdateSite_MaxDwellThreshold = 14,

        [Description("UpdateSite_OperatingHour")]
        UpdateSite_OperatingHour = 15,

        [Description("UpdateSite_SpecialOperatingHour")]
        UpdateSite_SpecialOperatingHour = 16,

        [Description("UpdateSite_SiteFloorplan")]
        UpdateSite_SiteFloorplan = 17,

        [Description("DeleteSite")]
        DeleteSite = 18,

        [Description("UpdateDevice_CameraName")]
        UpdateDevice_CameraName = 19,

        [Description("UpdateDevice_CounterUsage")]
        UpdateDevice_CounterUsage = 20,

        [Description("UpdateDevice_NotesForCustomer")]
        UpdateDevice_NotesForCustomer = 21,

        [Description("UpdateDevice_DisableDevice")]
        UpdateDevice_DisableDevice = 22,

        [Description("UpdateDevice_AreaTag")]
        UpdateDevice_AreaTag = 23,

        [Description("DeleteDevice")]
        DeleteDevice = 24,

        [Description("CreateReport_SyncReport")]
        CreateReport_SyncReport = 25,

        [Description("UpdateReport_SyncReport")]
        UpdateReport_SyncReport = 26,

        [Description("DeleteReport_SyncReport")]
        DeleteReport_SyncReport = 27,

        [Description("CreateReportFolder_SyncReportFolder")]
        CreateReportFolder_SyncReportFolder = 28,

        [Description("UpdateReportFolder_SyncReportFolder")]
        UpdateReportFolder_SyncReportFolder = 29,

        [Description("DeleteReportFolder_SyncReportFolder")]
        DeleteReportFolder_SyncReportFolder = 30,

        [Description("UpdateDevice_WifiScalingFactor")]
        UpdateDevice_WifiScalingFactor = 31,

        [Description("UpdateDevice_WifiThresholdConfiguration")]
        UpdateDevice_WifiThresholdConfiguration = 32,

        [Description("CreateArea")]
        CreateArea = 33,

        [Description("UpdateArea")]
        UpdateArea = 34,

        [Description("DeleteArea")]
        DeleteArea = 35,

    }
    public enum DataSyncType
    {
        [Description("NotAssign")]
        NotAssign = 0,

        [Description("CreateSite")]
        CreateSite = 1,

        [Description("UpdateSite")]
        UpdateSite = 2,

        [Description("DeleteSite")]
        DeleteSite = 3,

        [Description("AllocateDevice")]
        AllocateDevice = 4,

        [Description("UpdateDevice")]
        UpdateDevice = 5,

        [Description("DeleteDevice")]
        DeleteDevice = 6,

        [Description("CreateReport")]
        CreateReport = 7,

        [Description("UpdateReport")]
        UpdateReport = 8,

        [Description("DeleteReport")]
        DeleteReport = 9,

        [Description("CreateArea")]
        CreateArea = 10,

        [Description("UpdateArea")]
        UpdateArea = 11,

        [Description("DeleteArea")]
        DeleteArea = 12,
    }
    public enum DateOfConcern
    {
        AllocationDateTime = 0,
        Reverification = 1,
    }
    public enum DeviceModuleFeatureEnum
    {
        [Description("device-health-check-log-script-in-druid")]
        deviceHealthCheckLogScriptInDruid = 0,
    }
    public enum DruidDataTypeEnum
    {
        BusData = 1,
    }
    public enum EslActionID
    {
        [Description("Template Created")]
        TemplateCreated = 1,
        [Description("Edit")]
        Edit = 2,
        [Description("Sync")]
        Sync = 3,
    }
    public enum EslDisplayColor
    {
        None = 0,
        White = 1,
        Colored = 2,
        Black = 3
    }
    public enum EslItemType
    {
        Brand = 1,
        Category = 2,
        ProductList = 3,
        LabelList = 4
    }
    public enum EslModelEnum
    {
        LN21 = 1,
        LN29 = 2,
        LN42 = 3,
        DeskBooker = 4,
        TagFridge = 5
    }
    public enum EslTemplateItemSide
    {
        Left = 0,
        Right = 1,
        Top = 2,
        Bottom = 3
    }
    public enum EslTemplateItemType
    {
        Text = 0,
        QR = 1,
        Barcode = 2,
        BrandLogo = 3,
        Image = 4,
        Rect = 5,
        Circle = 6,
        Polygon = 7
    }
    public enum EslUsageType
    {
        Product = 1,
        RoomBooking = 2
    }
    public enum GetAvailableId
    {
        BookingScheduleId = 1,
    }
    public enum JwtTokenRetrievalMode
    {
        AccessToken = 1,
        Internal = 2,
    }
    public enum LogType
    {

        ErrorLog = 1,
        ActionLog = 2,
        ProductionLog = 3,
        EventLog = 4,
    }
    public enum MetricCode
    {
        FA01L = 0,
        FA01T = 1,
        FA01A = 2,
        FA02A = 3,
        FA02T = 4,
        FA03A = 5,
        FA03T = 6,
        SO03 = 7,
        SO03L = 8,
        SO03_T1 = 9,
        SO03_T2 = 10,
        SO04L = 11,
        SO04 = 12,
        SO04_T1 = 13,
        SO04_T2 = 14,
        FH01A = 15,
        FH01T = 16,
        FH02A = 17,
        FH03T = 18,
        FH03A = 19,
        FH04A = 20,
        FH06T = 21,
        QM01_T1 = 22,
        QM01_T2 = 23,
        QM01L = 24,
        QM01 = 25,
        QM01DIS = 26,
        FH05AVGA = 27,
        FH05_T1 = 28,
        FH05_T2 = 29,
        QM02L = 30,
        QM02T = 31,
        QM02A = 32,
        QM02AVGT = 33,
        QM03_T1 = 34,
        QM03_T2 = 35,
        QM03AVGL = 36,
        QM03AVGHL = 37,
        QM03AVGT = 38,
        QM03AVGA = 39,
        QM03DIS = 40,
        QM04_T1 = 41,
        QM04_T2 = 42,
        QM04AVGL = 43,
        QM04AVGHL = 44,
        QM04AVGT = 45,
        QM04AVGA = 46,
        QM04DIS = 47,
        QM05AVGL = 48,
        QM05AVGHL = 49,
        QM05AVGT = 50,
        QM05AVGA = 51,
        QM05DIS = 52,
        SO01_T1 = 53,
        SO01_T2 = 54,
        SO02_T1 = 55,
        SO02_T2 = 56,
        SO01L = 57,
        SO01A = 58,
        SO02L = 59,
        QM02_DT = 60,
        QM06AVGL = 61,
        QM06AVGHL = 62,
        QM06AVGT = 63,
        QM06AVGA = 64,
        QM06DIS = 65,
        QM07AVGL = 66,
        QM07AVGHL = 67,
        QM07AVGT = 68,
        QM07AVGA = 69,
        QM07DIS = 70,
        QM08L = 71,
        PE01T = 72,
        PE01A = 73,
        PE02A = 74,
        PE02H = 75,
        PE03A = 76,
        PE03T = 77,
        PE04TOLA = 78,
        PE04AVGA = 79,
        PE04DIS = 80,
        FA01_DT = 81,
        QM05_T2 = 82,
        QM05_T1 = 83,
        QM06_T1 = 84,
        QM06_T2 = 85,
        QM07_T1 = 86,
        QM07_T2 = 87,
        QM08_T1 = 88,
        QM08_T2 = 89,
        PB01T = 90,
        PB01A = 91,
        PB01HD = 92,
        PB01HH = 93,
        PB02T = 94,
        PB02A = 95,
        PB03T = 96,
        PB03A = 97,
        PB04T = 98,
        PB04A = 99,
        PB05T = 100,
        PB05A = 101,
        PB06T = 102,
        PB06A = 103,
        PE04_T2 = 104,
        PE04_T1 = 105,
        FH05DIS = 106,
        PF01T = 107,
        PF01A = 108,
        PF02T = 109,
        PF02A = 110,
        PF03T = 111,
        PF03A = 112,
        PF04T = 113,
        PF04A = 114,
        PF05T = 115,
        PF05A = 116,
        SM01T = 117,
        SM01A = 118,
        SM02T = 119,
        SM02A = 120,
        SM03T = 121,
        SM03A = 122,
        SM04T = 123,
        SM04A = 124,
        FA02_DT = 125,
        WA01T = 126,
        WA01A = 127,
        WA02T = 128,
        WA02A = 129,
        WA03AVGA = 130,
        WA03AVGT = 131,
        WA03DIS = 132,
        SO07T = 133,
        SO07A = 134,
        SO06T = 135,
        SO06A = 136,
        SO08T = 137,
        SO08A = 138,
        SO01A_PL = 139,
        SO05T = 140,
        SO05A = 141,
        SO01A_PC = 142,
        SO09_T1 = 143,
        SO09_T2 = 144,
        SO10_T1 = 145,
        SO10_T2 = 146,
        SO09L = 147,
        SO10L = 148,
        SO09A_PC = 149,
        SO09A_PL = 150,
        SO10A_PC = 151,
        SO10A_PL = 152,
        WA04A = 153,
        WA04T = 154,
        WA05A = 155,
        WA05T = 156,
        SO11T = 157,
        SO11A = 158,
        SS01 = 159,
        SS01_T1 = 160,
        SS01_T2 = 161,
        DS01 = 162,
        DS01_T1 = 163,
        DS01_T2 = 164,
        PS01 = 165,
        PS02 = 166,
        PS03 = 167,
        PS04 = 168,
        PS05 = 169,
        PS06 = 170,
        PS07 = 171,
        PS08 = 172,
        PS09 = 173,
        PS10 = 174,
        PS11 = 175,
        PS12 = 176,
        PS13 = 177,
        PS14 = 178,
        PS15 = 179,
        PS16 = 180,
        [Description("VR01")]
        VR01 = 181,
        [Description("VR02")]
        VR02 = 182,
        [Description("VR03")]
        VR03 = 183,
        [Description("VR04")]
        VR04 = 184,
        [Description("VR05")]
        VR05 = 185,
        [Description("VR06")]
        VR06 = 186,
        [Description("VR07")]
        VR07 = 187,
        [Description("VR08")]
        VR08 = 188,
        [Description("VR09")]
        VR09 = 189,
        [Description("VR10")]
        VR10 = 190,
        [Description("VR11")]
        VR11 = 191,
        [Description("VR12")]
        VR12 = 192,

        [Description("VR14")]
        VR14 = 193,
        [Description("VR15")]
        VR15 = 194,
        [Description("VR16")]
        VR16 = 195,
        [Description("VR17")]
        VR17 = 196,
        [Description("VR18")]
        VR18 = 197,
        [Description("VR19")]
        VR19 = 198,
        [Description("VR20")]
        VR20 = 199,
        [Description("VR21")]
        VR21 = 200,

    }
    public enum MetricGroup
    {
        [Description("TORTELIO KPI Metrics")]
        TORTELIO_KPI_Metric = 1,
        [Description("TORTELIO Health Check")]
        TORTELIO_Health_Check = 2,
        [Description("Meta KPI Metrics")]
        Meta_KPI_Metric = 3,
    }
    public enum MinIOBucketName
    {
        [Description("fensatix")]
        fensatix = 1,
        [Description("bus-counting-test")]
        bus_counting = 2
    }
    public enum NotificationReadSource
    {
        FromControlPanel = 1,
        FromMobileApp = 2
    }
    public enum NotificationReadStatus
    {
        Unread = 0,
        Read = 1,
        Acknowledged = 2
    }
    public enum NotificationSendType
    {
        Email = 0,
        Telegram = 1,
        MobileApp = 2,
        PADriver = 3,
        GPIODriver = 4,
        AutomateDashboardCreation = 5,
        AutomatePulsarFunctionCreation = 6,
        AutomateGPIORuleRecipient = 7,
        AutomateTagCounterAsGPIOEnabled = 8,
        CustomScript = 9
    }
    public enum PeopleType
    {
        [Description("Customer")]
        Customer = 1,

        [Description("Staff")]
        Staff = 2,

        [Description("Visitor Only")]
        VisitorOnly = 3,

        [Description("Car")]
        Car = 100,
    }
    public enum PrecountUsage
    {
        People = 1,
        Staff = 2,
        Car = 100,
    }
    public enum ProjectURL
    {
        RCCP = 0,
        ResellerPortal = 1,
        SupportPortal = 2,
        OdooWebAPI = 3,
        DataManagerApi = 4,
        Sage = 5,
        RocketChat = 6,
        CentralServer = 7,
        CubeJs = 8,
        Druid = 9,
        TB = 10,
        Operations = 11
    }
    public enum PythonProcessDataType
    {
        SiteHealthCheck = 1,
    }
    public enum StageName
    {
        [Description("Unassigned")]
        Unassigned = 0,

        [Description("#1 New")]
        New = 1,

        [Description("#2 First Line Tuning")]
        FirstLineTuning = 2,

        [Description("#2 Second Line Tuning")]
        SecondLineTuning = 3,

        [Description("#2 Ticket Raised")]
        TicketRaised = 4,

        [Description("#3 Tuned")]
        Tuned = 5,

        [Description("#4 Completed")]
        Completed = 6,

        [Description("Reseller To Tune")]
        ResellerToTune = 7,

        [Description("No Need To Tune")]
        NoNeedToTune = 8
    }
    public enum SumMode
    {
        None = 0,
        Average = 1,
        Min = 2,
        Max = 3,
        Sum = 4
    }
    public enum TimeMode
    {
        None = 0,
        All_Hours = 1,
        Within_Operating = 2,
        Outside_Operating = 3,
    }
    public enum UserSourceEnum
    {
        RetailCamControlPanel = 1,
        SupportPortal = 2,
        PartnerPortal = 3,
        Odoo = 4,
        DataManagerAPI = 5,
        CentralServerControl = 6,
    }
    public enum WarehouseLocation
    {
        [Description("Asia Warehouse")]
        AsiaWarehouse = 1,

        [Description("UK Warehouse")]
        UKWarehouse = 2,
    }
    public enum WorkspaceBookingStatus
    {
        None = 0,
        Booked = 1,
        Cancel = 2,
        Complete = 3,
    }
    public enum WorkspaceUserType
    {
        RCCP_User = 1,
        Guest = 2,
    }
    public enum outputFileType
    {
        csv = 1,
        txt = 2,
    }
}
