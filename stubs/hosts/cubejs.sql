-- The Cube.js cubes that the program queries (stubs/hosts/CubeJs.cs), as tables of the MariaDB database "cubejs": each
-- cube a table, each member (dimension or measure) a column of the same name. Calendar labels that a cube derives
-- from its Time are generated columns. _measures names the measures that are not summed.
CREATE DATABASE IF NOT EXISTS cubejs;
USE cubejs;

CREATE TABLE IF NOT EXISTS `_measures` (
    CubeName VARCHAR(128) NOT NULL,
    MemberName VARCHAR(128) NOT NULL,
    Aggregation VARCHAR(16) NOT NULL,
    PRIMARY KEY (CubeName, MemberName)
);

-- Occupancy metrics of sites and areas (Chart, Dashboard).
CREATE TABLE IF NOT EXISTS `site_area_occupancy_metric_data` (
    AreaId BIGINT NULL,
    AreaName VARCHAR(255) NULL,
    BranchId BIGINT NULL,
    BranchName VARCHAR(255) NULL,
    CompanyId BIGINT NULL,
    CompanyName VARCHAR(255) NULL,
    IsOperating VARCHAR(8) NULL,
    OperateDate VARCHAR(10) NULL,
    Time DATETIME(3) NULL,
    Week VARCHAR(64) NULL,
    Year VARCHAR(10) AS (DATE_FORMAT(Time, '%Y-01-01')) VIRTUAL,
    YearQuarter VARCHAR(10) AS (CONCAT(YEAR(Time), '-', LPAD((QUARTER(Time) - 1) * 3 + 1, 2, '0'), '-01')) VIRTUAL,
    YearMonth VARCHAR(10) AS (DATE_FORMAT(Time, '%Y-%m-01')) VIRTUAL,
    YearMonthWeek VARCHAR(10) AS (DATE_FORMAT(DATE(Time) - INTERVAL WEEKDAY(Time) DAY, '%Y-%m-%d')) VIRTUAL,
    YearMonthDay VARCHAR(10) AS (DATE_FORMAT(Time, '%Y-%m-%d')) VIRTUAL,
    PSO05 DOUBLE NULL,
    PSO05_T2 DOUBLE NULL,
    SSO02 DOUBLE NULL,
    PSO08 DOUBLE NULL,
    SSU02 DOUBLE NULL,
    SSU03 DOUBLE NULL,
    SSU06 DOUBLE NULL
);

-- Occupancy of area groups per 15 minutes (Chart).
CREATE TABLE IF NOT EXISTS `areagroup_occupancy_15minute` (
    AreaId BIGINT NULL,
    AreaGroupId BIGINT NULL,
    AreaGroupName VARCHAR(255) NULL,
    BranchId BIGINT NULL,
    CompanyId BIGINT NULL,
    IsOperating VARCHAR(8) NULL,
    OperateDate VARCHAR(10) NULL,
    Time DATETIME(3) NULL,
    Week VARCHAR(64) NULL,
    Year VARCHAR(10) AS (DATE_FORMAT(Time, '%Y-01-01')) VIRTUAL,
    YearQuarter VARCHAR(10) AS (CONCAT(YEAR(Time), '-', LPAD((QUARTER(Time) - 1) * 3 + 1, 2, '0'), '-01')) VIRTUAL,
    YearMonth VARCHAR(10) AS (DATE_FORMAT(Time, '%Y-%m-01')) VIRTUAL,
    YearMonthWeek VARCHAR(10) AS (DATE_FORMAT(DATE(Time) - INTERVAL WEEKDAY(Time) DAY, '%Y-%m-%d')) VIRTUAL,
    YearMonthDay VARCHAR(10) AS (DATE_FORMAT(Time, '%Y-%m-%d')) VIRTUAL,
    SSU01 DOUBLE NULL,
    OccupiedSpaceCount DOUBLE NULL,
    SpaceCount DOUBLE NULL,
    SSU05 DOUBLE NULL,
    FullyOccupiedDuration DOUBLE NULL,
    Duration DOUBLE NULL
);

-- Footfall counting metrics of sites and areas per hour (Dashboard).
CREATE TABLE IF NOT EXISTS `site_area_footfall_counting_metric_hour_data` (
    AreaId BIGINT NULL,
    AreaName VARCHAR(255) NULL,
    BranchId BIGINT NULL,
    BranchName VARCHAR(255) NULL,
    CompanyId BIGINT NULL,
    CompanyName VARCHAR(255) NULL,
    IsOperating VARCHAR(8) NULL,
    OperateDate VARCHAR(10) NULL,
    Time DATETIME(3) NULL,
    PFC01 DOUBLE NULL,
    PFC01_1 DOUBLE NULL,
    PFC01_11 DOUBLE NULL,
    PFC01_12 DOUBLE NULL,
    PFC01_21 DOUBLE NULL,
    PFC02 DOUBLE NULL,
    PFC02_1 DOUBLE NULL,
    PFC02_11 DOUBLE NULL,
    PFC02_12 DOUBLE NULL,
    PFC02_21 DOUBLE NULL,
    SFC03_1 DOUBLE NULL,
    PFC05 DOUBLE NULL,
    PFC05_11 DOUBLE NULL,
    PSO01 DOUBLE NULL,
    PSO01_1 DOUBLE NULL,
    PSO01_11 DOUBLE NULL,
    PSO01_12 DOUBLE NULL,
    PSO01_21 DOUBLE NULL,
    PSO05_1 DOUBLE NULL,
    PSO05_11 DOUBLE NULL,
    PSO05_12 DOUBLE NULL,
    PSO05_21 DOUBLE NULL
);

-- Footfall counting metrics of sites and areas per day (Dashboard).
CREATE TABLE IF NOT EXISTS `site_area_footfall_counting_metric_day_data` (
    AreaId BIGINT NULL,
    AreaName VARCHAR(255) NULL,
    BranchId BIGINT NULL,
    BranchName VARCHAR(255) NULL,
    CompanyId BIGINT NULL,
    CompanyName VARCHAR(255) NULL,
    IsOperating VARCHAR(8) NULL,
    OperateDate VARCHAR(10) NULL,
    Time DATETIME(3) NULL,
    PFC01 DOUBLE NULL,
    PFC01_1 DOUBLE NULL,
    PFC01_11 DOUBLE NULL,
    PFC01_12 DOUBLE NULL,
    PFC01_21 DOUBLE NULL,
    PFC02 DOUBLE NULL,
    PFC02_1 DOUBLE NULL,
    PFC02_11 DOUBLE NULL,
    PFC02_12 DOUBLE NULL,
    PFC02_21 DOUBLE NULL,
    SFC03_1 DOUBLE NULL,
    PFC05 DOUBLE NULL,
    PFC05_11 DOUBLE NULL,
    PSO01 DOUBLE NULL,
    PSO01_1 DOUBLE NULL,
    PSO01_11 DOUBLE NULL,
    PSO01_12 DOUBLE NULL,
    PSO01_21 DOUBLE NULL,
    PSO05_1 DOUBLE NULL,
    PSO05_11 DOUBLE NULL,
    PSO05_12 DOUBLE NULL,
    PSO05_21 DOUBLE NULL
);

-- Footfall counting of sites and areas per financial week (Chart).
CREATE TABLE IF NOT EXISTS `site_area_week_counting_data` (
    AreaId BIGINT NULL,
    AreaName VARCHAR(255) NULL,
    BranchId BIGINT NULL,
    BranchName VARCHAR(255) NULL,
    CompanyId BIGINT NULL,
    CompanyName VARCHAR(255) NULL,
    Time DATETIME(3) NULL,
    Week VARCHAR(64) NULL,
    Year VARCHAR(10) AS (DATE_FORMAT(Time, '%Y-01-01')) VIRTUAL,
    YearQuarter VARCHAR(10) AS (CONCAT(YEAR(Time), '-', LPAD((QUARTER(Time) - 1) * 3 + 1, 2, '0'), '-01')) VIRTUAL,
    YearMonth VARCHAR(10) AS (DATE_FORMAT(Time, '%Y-%m-01')) VIRTUAL,
    YearMonthWeek VARCHAR(10) AS (DATE_FORMAT(DATE(Time) - INTERVAL WEEKDAY(Time) DAY, '%Y-%m-%d')) VIRTUAL,
    YearMonthDay VARCHAR(10) AS (DATE_FORMAT(Time, '%Y-%m-%d')) VIRTUAL,
    PFC01 DOUBLE NULL,
    PFC01_1 DOUBLE NULL,
    PFC01_11 DOUBLE NULL,
    PFC01_12 DOUBLE NULL,
    PFC01_21 DOUBLE NULL,
    PFC02 DOUBLE NULL,
    PFC02_1 DOUBLE NULL,
    PFC02_11 DOUBLE NULL,
    PFC02_12 DOUBLE NULL,
    PFC02_21 DOUBLE NULL,
    SFC03_1 DOUBLE NULL,
    PFC05 DOUBLE NULL,
    PFC05_11 DOUBLE NULL,
    PSO01 DOUBLE NULL,
    PSO01_1 DOUBLE NULL,
    PSO01_11 DOUBLE NULL,
    PSO01_12 DOUBLE NULL,
    PSO01_21 DOUBLE NULL,
    PSO05_1 DOUBLE NULL,
    PSO05_11 DOUBLE NULL,
    PSO05_12 DOUBLE NULL,
    PSO05_21 DOUBLE NULL
);

-- Footfall counting of sites and areas per day, read by year, quarter, month or day (Chart).
CREATE TABLE IF NOT EXISTS `site_area_month_counting_data` (
    AreaId BIGINT NULL,
    AreaName VARCHAR(255) NULL,
    BranchId BIGINT NULL,
    BranchName VARCHAR(255) NULL,
    CompanyId BIGINT NULL,
    CompanyName VARCHAR(255) NULL,
    Time DATETIME(3) NULL,
    Week VARCHAR(64) NULL,
    Year VARCHAR(10) AS (DATE_FORMAT(Time, '%Y-01-01')) VIRTUAL,
    YearQuarter VARCHAR(10) AS (CONCAT(YEAR(Time), '-', LPAD((QUARTER(Time) - 1) * 3 + 1, 2, '0'), '-01')) VIRTUAL,
    YearMonth VARCHAR(10) AS (DATE_FORMAT(Time, '%Y-%m-01')) VIRTUAL,
    YearMonthWeek VARCHAR(10) AS (DATE_FORMAT(DATE(Time) - INTERVAL WEEKDAY(Time) DAY, '%Y-%m-%d')) VIRTUAL,
    YearMonthDay VARCHAR(10) AS (DATE_FORMAT(Time, '%Y-%m-%d')) VIRTUAL,
    PFC01 DOUBLE NULL,
    PFC01_1 DOUBLE NULL,
    PFC01_11 DOUBLE NULL,
    PFC01_12 DOUBLE NULL,
    PFC01_21 DOUBLE NULL,
    PFC02 DOUBLE NULL,
    PFC02_1 DOUBLE NULL,
    PFC02_11 DOUBLE NULL,
    PFC02_12 DOUBLE NULL,
    PFC02_21 DOUBLE NULL,
    SFC03_1 DOUBLE NULL,
    PFC05 DOUBLE NULL,
    PFC05_11 DOUBLE NULL,
    PSO01 DOUBLE NULL,
    PSO01_1 DOUBLE NULL,
    PSO01_11 DOUBLE NULL,
    PSO01_12 DOUBLE NULL,
    PSO01_21 DOUBLE NULL,
    PSO05_1 DOUBLE NULL,
    PSO05_11 DOUBLE NULL,
    PSO05_12 DOUBLE NULL,
    PSO05_21 DOUBLE NULL
);

-- Occupancy of the areas plotted on floor plans per 15 minutes (FloorPlan).
CREATE TABLE IF NOT EXISTS `floor_occupancy_15minute` (
    FloorplanId BIGINT NULL,
    PlotType INT NULL,
    RotateDegree BIGINT NULL,
    CompanyId BIGINT NULL,
    BranchId BIGINT NULL,
    AreaId BIGINT NULL,
    AreaName VARCHAR(255) NULL,
    FloorLevelAreaGroupId BIGINT NULL,
    FloorLevelAreaGroupName VARCHAR(255) NULL,
    SpaceTypeAreaGroupId BIGINT NULL,
    SpaceTypeAreaGroupName VARCHAR(255) NULL,
    PolygonId VARCHAR(255) NULL,
    PolygonName VARCHAR(255) NULL,
    PSO05 DOUBLE NULL,
    PSO05_T2 DOUBLE NULL,
    PSO05_T3 DOUBLE NULL,
    SSO02 DOUBLE NULL,
    SSU06 DOUBLE NULL,
    SSU03 DOUBLE NULL,
    AboveCapacityDuration DOUBLE NULL,
    Occupiedduration DOUBLE NULL,
    Duration DOUBLE NULL,
    Time DATETIME(3) NULL
);

-- Occupancy of the areas of floor plans per 15 minutes (OccupancyMap).
CREATE TABLE IF NOT EXISTS `site_area_occupancy_15minute` (
    FloorplanId BIGINT NULL,
    PlotType INT NULL,
    RotateDegree BIGINT NULL,
    CompanyId BIGINT NULL,
    BranchId BIGINT NULL,
    AreaId BIGINT NULL,
    AreaName VARCHAR(255) NULL,
    FloorLevelAreaGroupId BIGINT NULL,
    FloorLevelAreaGroupName VARCHAR(255) NULL,
    SpaceTypeAreaGroupId BIGINT NULL,
    SpaceTypeAreaGroupName VARCHAR(255) NULL,
    PolygonId VARCHAR(255) NULL,
    PolygonName VARCHAR(255) NULL,
    PSO05 DOUBLE NULL,
    PSO05_T2 DOUBLE NULL,
    PSO05_T3 DOUBLE NULL,
    SSO02 DOUBLE NULL,
    SSU06 DOUBLE NULL,
    SSU03 DOUBLE NULL,
    AboveCapacityDuration DOUBLE NULL,
    Occupiedduration DOUBLE NULL,
    Duration DOUBLE NULL,
    Time DATETIME(3) NULL
);

-- The occupancy thresholds of the areas plotted on floor plans (FloorPlan, OccupancyMap live).
CREATE TABLE IF NOT EXISTS `area_occupancy_threshold_view` (
    FloorplanId BIGINT NULL,
    PlotType INT NULL,
    RotateDegree BIGINT NULL,
    CompanyId BIGINT NULL,
    BranchId BIGINT NULL,
    AreaId BIGINT NULL,
    AreaName VARCHAR(255) NULL,
    FloorLevelAreaGroupId BIGINT NULL,
    FloorLevelAreaGroupName VARCHAR(255) NULL,
    SpaceTypeAreaGroupId BIGINT NULL,
    SpaceTypeAreaGroupName VARCHAR(255) NULL,
    PolygonId VARCHAR(255) NULL,
    PolygonName VARCHAR(255) NULL,
    PSO05_T2 DOUBLE NULL,
    PSO05_T3 DOUBLE NULL
);

-- The latest occupancy readings of sites and areas, RowNumber 1 the newest (FloorPlan, OccupancyMap live).
CREATE TABLE IF NOT EXISTS `site_area_occupancy_live` (
    Type INT NULL,
    TypeId BIGINT NULL,
    OutputTopicName VARCHAR(255) NULL,
    PSO05 DOUBLE NULL,
    Time DATETIME(3) NULL,
    RowNumber INT NULL
);

-- Footfall of the spot areas of floor plans per 15 minutes (FloorPlan, HeatMap).
CREATE TABLE IF NOT EXISTS `floor_footfallcounting_15minute` (
    FloorplanId BIGINT NULL,
    PlotType INT NULL,
    RotateDegree BIGINT NULL,
    CompanyId BIGINT NULL,
    BranchId BIGINT NULL,
    AreaId BIGINT NULL,
    AreaName VARCHAR(255) NULL,
    FloorLevelAreaGroupId BIGINT NULL,
    FloorLevelAreaGroupName VARCHAR(255) NULL,
    SpaceTypeAreaGroupId BIGINT NULL,
    SpaceTypeAreaGroupName VARCHAR(255) NULL,
    PolygonId VARCHAR(255) NULL,
    PolygonName VARCHAR(255) NULL,
    PFC01 DOUBLE NULL,
    PFC02 DOUBLE NULL,
    Time DATETIME(3) NULL
);

-- The latest footfall of the spot areas of floor plans (FloorPlan live).
CREATE TABLE IF NOT EXISTS `floor_footfallcounting_live` (
    FloorplanId BIGINT NULL,
    PlotType INT NULL,
    RotateDegree BIGINT NULL,
    CompanyId BIGINT NULL,
    BranchId BIGINT NULL,
    AreaId BIGINT NULL,
    AreaName VARCHAR(255) NULL,
    FloorLevelAreaGroupId BIGINT NULL,
    FloorLevelAreaGroupName VARCHAR(255) NULL,
    SpaceTypeAreaGroupId BIGINT NULL,
    SpaceTypeAreaGroupName VARCHAR(255) NULL,
    PolygonId VARCHAR(255) NULL,
    PolygonName VARCHAR(255) NULL,
    PFC01 DOUBLE NULL,
    PFC02 DOUBLE NULL,
    Time DATETIME(3) NULL
);

-- The count each device saw at each point of a floor plan per 15 minutes (HeatMap).
CREATE TABLE IF NOT EXISTS `floor_heatmap_15minute` (
    FloorplanId BIGINT NULL,
    CompanyId BIGINT NULL,
    BranchId BIGINT NULL,
    DeviceSerial VARCHAR(64) NULL,
    X INT NULL,
    Y INT NULL,
    Count DOUBLE NULL,
    Time DATETIME(3) NULL
);

-- The occupancy of areas per minute (OccupancySession).
CREATE TABLE IF NOT EXISTS `area_usage_sessions` (
    Type INT NULL,
    TypeId BIGINT NULL,
    OutputTopicName VARCHAR(255) NULL,
    PSO05 DOUBLE NULL,
    Time DATETIME(3) NULL
);

-- The visitor counts of companies, sites and areas per minute (TillPrediction).
CREATE TABLE IF NOT EXISTS `till_prediction` (
    CompanyId BIGINT NULL,
    BranchId BIGINT NULL,
    AreaId BIGINT NULL,
    Time DATETIME(3) NULL,
    PFC01 DOUBLE NULL
);

-- The datasets (cubes) each company may chart, with their metrics (Dashboard GetDataset).
CREATE TABLE IF NOT EXISTS `company_dataset` (
    CompanyId BIGINT NULL,
    DatasetCode VARCHAR(128) NULL,
    DatasetName VARCHAR(255) NULL,
    MetricCode VARCHAR(64) NULL,
    MetricName VARCHAR(255) NULL
);

-- A dataset of site and area footfall counting (Dashboard LoadDatasetData, LoadPivotDatasetData).
CREATE TABLE IF NOT EXISTS `site_footfall_counting_dataset` (
    AreaId BIGINT NULL,
    AreaName VARCHAR(255) NULL,
    AreaGroupId BIGINT NULL,
    AreaGroupName VARCHAR(255) NULL,
    BranchId BIGINT NULL,
    BranchName VARCHAR(255) NULL,
    SiteGroupId BIGINT NULL,
    SiteGroupName VARCHAR(255) NULL,
    CompanyId BIGINT NULL,
    CompanyName VARCHAR(255) NULL,
    PFC01_11 INT NULL,
    PFC02_11 INT NULL,
    PFC01_3001 INT NULL,
    PFC01_5001 INT NULL,
    SFC04_11 INT NULL,
    PFC05 INT NULL,
    PFC21 INT NULL,
    PFC22 INT NULL,
    PWA01 DOUBLE NULL,
    SWA02 DOUBLE NULL,
    PWA03 DOUBLE NULL,
    PFC27 DOUBLE NULL,
    PFH05 DOUBLE NULL,
    SWA04 DOUBLE NULL,
    SWA05 DOUBLE NULL,
    SWA06 DOUBLE NULL,
    SWA07 DOUBLE NULL,
    PFC07 DOUBLE NULL,
    PFC08 DOUBLE NULL,
    SFC09 DOUBLE NULL,
    IsOperating TINYINT NULL,
    IsWeekDay TINYINT NULL,
    IsPublicHoliday TINYINT NULL,
    Time DATETIME(3) NULL,
    DateString VARCHAR(10) AS (DATE_FORMAT(Time, '%d/%m/%Y')) VIRTUAL,
    DateStringSequence VARCHAR(8) AS (DATE_FORMAT(Time, '%Y%m%d')) VIRTUAL,
    DayNumber INT AS (DAYOFMONTH(Time)) VIRTUAL,
    DayShortMonthName VARCHAR(8) AS (DATE_FORMAT(Time, '%d %b')) VIRTUAL,
    DayShortMonthNameSequence VARCHAR(8) AS (DATE_FORMAT(Time, '%Y%m%d')) VIRTUAL,
    WeekNumber VARCHAR(2) AS (LPAD(WEEK(Time, 3), 2, '0')) VIRTUAL,
    ShortMonthName VARCHAR(3) AS (DATE_FORMAT(Time, '%b')) VIRTUAL,
    ShortMonthNameSequence VARCHAR(6) AS (DATE_FORMAT(Time, '%Y%m')) VIRTUAL,
    QuarterNumber INT AS (QUARTER(Time)) VIRTUAL,
    DayOfWeekName VARCHAR(9) AS (DATE_FORMAT(Time, '%W')) VIRTUAL,
    DayOfWeek INT AS (DAYOFWEEK(Time)) VIRTUAL,
    WeekDayNumber INT AS (WEEKDAY(Time) + 1) VIRTUAL,
    HourMinute VARCHAR(5) AS (DATE_FORMAT(Time, '%H:%i')) VIRTUAL
);

INSERT IGNORE INTO `_measures` (CubeName, MemberName, Aggregation) VALUES
    ('site_area_occupancy_metric_data', 'PSO05_T2', 'max'),
    ('areagroup_occupancy_15minute', 'SSU01', 'avg');

-- Recipient groups, their contacts and actions, and the v9 users (the recipient lists of CentralContactControl).
CREATE TABLE IF NOT EXISTS `recipient_group_list` (
    ContactId BIGINT NULL,
    Name VARCHAR(255) NULL,
    Email VARCHAR(255) NULL,
    ContactTypeId BIGINT NULL,
    ContactType VARCHAR(255) NULL,
    GroupId BIGINT NULL,
    GroupTypeId BIGINT NULL,
    GroupType VARCHAR(255) NULL,
    EntityType BIGINT NULL,
    Category BIGINT NULL,
    CompanyId VARCHAR(64) NULL
);

CREATE TABLE IF NOT EXISTS `recipient_contact_group` (
    Id BIGINT NULL,
    Name VARCHAR(255) NULL,
    Type BIGINT NULL,
    IsDeleted INT NULL,
    EntityType INT NULL,
    CompanyId VARCHAR(64) NULL,
    Category INT NULL
);

CREATE TABLE IF NOT EXISTS `recipient_group_action_log` (
    ContactGroupId BIGINT NULL,
    ContactGroupName VARCHAR(255) NULL,
    CreatedUtcDateTime DATETIME(3) NULL,
    Message VARCHAR(1024) NULL,
    CreatedByUserId BIGINT NULL,
    Username VARCHAR(255) NULL,
    EntityType BIGINT NULL,
    EntityTypeId BIGINT NULL
);

CREATE TABLE IF NOT EXISTS `user_list` (
    UserId BIGINT NULL,
    UserName VARCHAR(255) NULL,
    Name VARCHAR(255) NULL,
    LastLoginDateTime DATETIME(3) NULL,
    UserRole VARCHAR(64) NULL,
    Email VARCHAR(255) NULL,
    CompanyId BIGINT NULL,
    CompanyCode VARCHAR(64) NULL,
    CompanyName VARCHAR(255) NULL,
    PatchToKCState BIGINT NULL,
    ResellerId BIGINT NULL,
    EntityTypeId BIGINT NULL
);

-- Billing accounts with their company, financial entity and Odoo partner (Billing, BillingManager).
CREATE TABLE IF NOT EXISTS `company_billing_address` (
    BillingAccountId VARCHAR(64) NULL,
    ServerGuid VARCHAR(255) NULL,
    CompanyId BIGINT NULL,
    CompanyName VARCHAR(255) NULL,
    AccountBalance DOUBLE NULL,
    IsActive VARCHAR(8) NULL,
    ActivationDate DATETIME(3) NULL,
    BillingCycle VARCHAR(32) NULL,
    PaymentMode VARCHAR(32) NULL,
    NextBillingDate DATETIME(3) NULL,
    Currency VARCHAR(8) NULL,
    TaxCode VARCHAR(32) NULL,
    FinancialEntityId BIGINT NULL,
    FinancialEntityName VARCHAR(255) NULL,
    TaxRate DOUBLE NULL,
    CurrencyRate DOUBLE NULL,
    SageReferenceId VARCHAR(64) NULL,
    OdooPartnerId BIGINT NULL,
    ResellerId BIGINT NULL,
    LastStatementDate DATETIME(3) NULL
);

-- The Odoo price list of each partner, per product and currency (Cube.GetBasicPricingList).
CREATE TABLE IF NOT EXISTS `odoo_pricing_setting_rule_3` (
    PartnerName VARCHAR(255) NULL,
    OdooPartnerId BIGINT NULL,
    SageAccountRef VARCHAR(64) NULL,
    ProductTemplateId BIGINT NULL,
    ProductTemplateName VARCHAR(255) NULL,
    ProductId BIGINT NULL,
    ProductName VARCHAR(255) NULL,
    CurrencyName VARCHAR(8) NULL,
    Price DOUBLE NULL
);

-- The devices each Odoo partner bought, by Sage reference (BillingManager.GetOdooSagePurchasedDevice).
CREATE TABLE IF NOT EXISTS `odoo_sage_purchased_device` (
    SageReferenceId VARCHAR(64) NULL,
    CompanySerial VARCHAR(255) NULL,
    PurchaseDate DATETIME(3) NULL,
    OdooPartnerId BIGINT NULL
);
