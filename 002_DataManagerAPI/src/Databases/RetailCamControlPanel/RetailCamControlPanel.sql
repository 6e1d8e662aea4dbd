-- Schema of RetailCamControlPanelContext (MariaDB dialect), loaded by scripts/database.sh.
-- One table per entity, named as the context maps it (the DbSet name); the ...View entities whose
-- meaning the names make clear are views over these tables, the others are tables of that name.
CREATE DATABASE IF NOT EXISTS RetailCamControlPanel;
USE RetailCamControlPanel;

CREATE TABLE IF NOT EXISTS `AlertRules` (
    `Id` BIGINT NOT NULL AUTO_INCREMENT,
    PRIMARY KEY (`Id`)
);

CREATE TABLE IF NOT EXISTS `AllCounterAllocationHistories` (
    `Id` BIGINT NOT NULL AUTO_INCREMENT,
    `ServerGuid` VARCHAR(255) NULL,
    `CompanyId` BIGINT NOT NULL,
    `BranchId` BIGINT NOT NULL,
    `BranchCode` VARCHAR(255) NULL,
    `BranchName` VARCHAR(255) NULL,
    `CounterCompanySerial` VARCHAR(255) NULL,
    `AllocationType` INT NOT NULL,
    `OccuredDateTime` DATETIME(6) NOT NULL,
    PRIMARY KEY (`Id`)
);

CREATE TABLE IF NOT EXISTS `AllServerAreas` (
    `Id` BIGINT NOT NULL AUTO_INCREMENT,
    `ServerGuid` VARCHAR(255) NULL,
    `CompanyId` BIGINT NOT NULL,
    `BranchId` BIGINT NOT NULL,
    `AreaId` BIGINT NOT NULL,
    `AreaName` VARCHAR(255) NULL,
    `AreaCode` VARCHAR(255) NULL,
    PRIMARY KEY (`Id`)
);

CREATE TABLE IF NOT EXISTS `AllServerBranches` (
    `Id` BIGINT NOT NULL AUTO_INCREMENT,
    `CompanyName` VARCHAR(255) NULL,
    `CompanyCode` VARCHAR(255) NULL,
    `ServerAddress` VARCHAR(255) NULL,
    `ServerName` VARCHAR(255) NULL,
    `ServerStatus` INT NOT NULL DEFAULT 0,
    `BranchName` VARCHAR(255) NULL,
    `BranchCode` VARCHAR(255) NULL,
    `OperatingHour` LONGTEXT NULL,
    `Region` VARCHAR(255) NULL,
    `Country` VARCHAR(255) NULL,
    `Timezone` VARCHAR(255) NULL,
    `Offset` VARCHAR(255) NULL,
    `Latitude` DOUBLE NOT NULL,
    `Longitude` DOUBLE NOT NULL,
    `IsStaticIp` TINYINT(1) NOT NULL,
    `IsItsettingConfigured` TINYINT(1) NOT NULL,
    `KeyCode` VARCHAR(255) NULL,
    `BranchId` BIGINT NOT NULL,
    `ServerGuid` VARCHAR(255) NULL,
    `EstimatedCounters` INT NOT NULL,
    `InstalledCounterSerial` VARCHAR(255) NULL,
    `InstalledCounterCount` INT NOT NULL,
    `ItsettingIp` VARCHAR(255) NULL,
    `InstalledCounterIp` VARCHAR(255) NULL,
    `InstalledCounterExternalIp` VARCHAR(255) NULL,
    `VideoUploadStartTime` VARCHAR(255) NULL,
    `VideoUploadEndTime` VARCHAR(255) NULL,
    `CompanyId` BIGINT NOT NULL,
    `TrialStatus` INT NOT NULL,
    `DownloadSpeed` INT NOT NULL,
    `UploadSpeed` INT NOT NULL,
    `MinDwellThreshold` INT NOT NULL,
    `MaxDwellThreshold` INT NOT NULL,
    `OfflineDeviceCount` INT NOT NULL,
    `LowStorageDevicesCount` INT NOT NULL,
    `LowMemoryDevicesCount` INT NOT NULL,
    `FrequentRebootDevicesCount` INT NOT NULL,
    `HighTemperatureDevicesCount` INT NOT NULL,
    `CameraIsNotDetectedDevicesCount` INT NOT NULL,
    `RaspicamNotRunningDevicesCount` INT NOT NULL,
    `DeviceTunedPercentage` DOUBLE NOT NULL,
    `DeviceTunedCount` INT NOT NULL,
    `DeviceTotalCount` INT NOT NULL,
    `InOutDataAggregation` INT NOT NULL,
    `WifiDataAggregation` INT NOT NULL,
    `InOutDiscrepancy` DOUBLE NOT NULL,
    `StepChangeCount` INT NOT NULL,
    `SpaceOccupancyFoldCount` INT NOT NULL,
    `SpikeCount` INT NOT NULL,
    `LowTraffic` INT NOT NULL,
    `OpenRmaticket` TINYINT(1) NOT NULL,
    `OpenSupportTicket` TINYINT(1) NOT NULL,
    `SiteIsVerified` TINYINT(1) NOT NULL,
    `SiteVerifiedDate` DATETIME(6) NOT NULL,
    `SiteProfileKeys` LONGTEXT NULL,
    `CountingUsage` VARCHAR(255) NULL,
    `SiteGroupIds` LONGTEXT NULL,
    `SiteFinancialEntityId` BIGINT NOT NULL,
    `UpdatedDateTime` DATETIME(6) NOT NULL,
    `CountryAbbr` VARCHAR(255) NULL,
    `OccupancyQualityScore` DOUBLE NOT NULL,
    `CountingAggregationStatus` INT NOT NULL,
    PRIMARY KEY (`Id`)
);

CREATE TABLE IF NOT EXISTS `AllServerCompanies` (
    `Id` BIGINT NOT NULL AUTO_INCREMENT,
    `ServerGuid` VARCHAR(255) NULL,
    `CompanyId` BIGINT NOT NULL,
    `CompanyName` VARCHAR(255) NULL,
    `ResellerId` BIGINT NOT NULL,
    `IsDeactivated` TINYINT(1) NOT NULL,
    PRIMARY KEY (`Id`)
);

CREATE TABLE IF NOT EXISTS `AllServerDeviceView` (
    `Serial` VARCHAR(255) NULL,
    `CompanySerial` VARCHAR(255) NULL,
    `SpStatus` INT NULL,
    `SpOdooId` BIGINT NULL,
    `SpPriority` INT NULL,
    `SpDeviceSerial` VARCHAR(255) NULL,
    `ServerGuid` VARCHAR(255) NOT NULL,
    `CompanyId` BIGINT NOT NULL,
    `CompanyName` VARCHAR(255) NULL,
    `CompanyCode` VARCHAR(255) NULL,
    `BranchId` BIGINT NOT NULL,
    `BranchCode` VARCHAR(255) NULL,
    `BranchName` VARCHAR(255) NULL,
    `Alias` VARCHAR(255) NULL,
    `CameraName` VARCHAR(255) NULL,
    `ProductCode` VARCHAR(255) NULL,
    `Active` INT NULL,
    `Ip` VARCHAR(255) NULL,
    `Port` VARCHAR(255) NULL,
    `ExternalIp` VARCHAR(255) NULL,
    `ExternalPort` VARCHAR(255) NULL,
    `LastHeartBeatDateTime` DATETIME(6) NULL,
    `LatestVersion` VARCHAR(255) NULL,
    `IsVerified` TINYINT(1) NULL,
    `Server` VARCHAR(255) NULL,
    `Temperature` DOUBLE NULL,
    `CounterStorageSize` BIGINT NULL,
    `CounterMemorySize` BIGINT NULL,
    `RebootCount` INT NULL,
    `MainEntrance` INT NULL,
    `Entrance` INT NULL,
    `Queue` INT NULL,
    `QueuePickup` INT NULL,
    `Heatmap` INT NULL,
    `AreaCounting` INT NULL,
    `Seat` INT NULL,
    `SpaceOccupancy` INT NULL,
    `WifiCounting` INT NULL,
    `CameraNotDetected` TINYINT(1) NULL,
    `RaspicamNotRunning` TINYINT(1) NULL,
    `MountHeight` DOUBLE NULL,
    `AssigneeId` BIGINT NULL,
    `CounterParamStatus` LONGTEXT NULL,
    `Assignee` VARCHAR(255) NULL,
    `FloorSpaceDetection` INT NULL,
    `FollowUpDateTime` DATETIME(6) NULL,
    `HumanDetectCount` INT NULL,
    `ObjectDetection` INT NULL,
    `InternalNote` LONGTEXT NULL,
    `NotesForCustomer` VARCHAR(255) NULL,
    `Priority` INT NULL,
    `IsStaticIp` TINYINT(1) NULL,
    `AutoUpdate` TINYINT(1) NULL,
    `CameraDegree` VARCHAR(255) NULL,
    `ReverificationApprovalDate` DATETIME(6) NULL,
    `ReverificationCount` INT NULL,
    `VerificationTry` LONGTEXT NULL,
    `TunedDate` DATETIME(6) NULL,
    `WarrantyExpired` INT NULL,
    `WarrantyExpirationDate` DATETIME(6) NULL,
    `DeviceProfileIds` LONGTEXT NULL,
    `IsOnline` INT NULL,
    `AccuracyAuditStage` INT NULL,
    `CounterCameraType` VARCHAR(255) NULL,
    `CameraFirmwareVersion` VARCHAR(255) NULL,
    `PendingIssues` LONGTEXT NULL,
    `PendingAction` VARCHAR(255) NULL,
    `HealthCheckNotesForCustomer` VARCHAR(255) NULL,
    `PatchVersion` VARCHAR(255) NULL,
    `LastHeartBeat` BIGINT NULL,
    `IsLatestFirmwareVersion` INT NULL,
    `FirstAllocationDateTime` DATETIME(6) NULL,
    `LastAllocationDateTime` DATETIME(6) NULL,
    `FirstAllocateBranchId` BIGINT NULL,
    `FirstAllocateBranchCode` VARCHAR(255) NULL,
    `FirstAllocateBranchName` VARCHAR(255) NULL,
    `SlaaccuracyAudit` INT NULL,
    `FfCameraId` BIGINT NULL,
    `AuditSpecialStatus` INT NULL,
    `OpenSupportTicket` INT NULL,
    `OpenRmaticket` INT NULL,
    `IsDisabled` TINYINT(1) NULL,
    `CounterLed` INT NULL,
    `AutomatedCounterLedreply` VARCHAR(255) NULL,
    `FfcdataIssueCategory` VARCHAR(255) NULL,
    `FfcdataIssueCommentTimestamp` BIGINT NULL,
    `CustomerDataIssueCommentTimestamp` BIGINT NULL,
    `CustomerDataIssueCategory` VARCHAR(255) NULL,
    `ReportSendStatus` VARCHAR(255) NULL,
    `Dns1` VARCHAR(255) NULL,
    `Dns2` VARCHAR(255) NULL,
    `Mtu` VARCHAR(255) NULL,
    KEY (`ServerGuid`)
);

CREATE TABLE IF NOT EXISTS `AllServerSiteGroups` (
    `Id` BIGINT NOT NULL AUTO_INCREMENT,
    `CompanyId` BIGINT NOT NULL,
    `BranchId` BIGINT NOT NULL,
    PRIMARY KEY (`Id`)
);

CREATE TABLE IF NOT EXISTS `AllServerUsers` (
    `Id` BIGINT NOT NULL AUTO_INCREMENT,
    `ServerGuid` VARCHAR(255) NULL,
    `CompanyId` BIGINT NOT NULL,
    `UserName` VARCHAR(255) NULL,
    `Email` VARCHAR(255) NULL,
    `PasswordHashed` LONGTEXT NULL,
    `Salt` LONGTEXT NULL,
    PRIMARY KEY (`Id`)
);

CREATE TABLE IF NOT EXISTS `AllUserAccessibleSiteListView` (
    `CompanyId` BIGINT NOT NULL,
    `ServerGuid` VARCHAR(255) NULL,
    PRIMARY KEY (`CompanyId`)
);

CREATE TABLE IF NOT EXISTS `AnnouncementMessages` (
    `Id` BIGINT NOT NULL AUTO_INCREMENT,
    `CompanyId` BIGINT NOT NULL,
    `Message` LONGTEXT NULL,
    PRIMARY KEY (`Id`)
);

CREATE TABLE IF NOT EXISTS `AppInstances` (
    `Id` BIGINT NOT NULL AUTO_INCREMENT,
    `CompanyId` BIGINT NOT NULL,
    `AppType` INT NOT NULL,
    `Name` VARCHAR(255) NULL,
    `MariaDbport` VARCHAR(255) NULL,
    `YamlfileLocation` VARCHAR(255) NULL,
    `Url` LONGTEXT NULL,
    `CreatedUtcDateTime` DATETIME(6) NOT NULL,
    PRIMARY KEY (`Id`)
);

CREATE TABLE IF NOT EXISTS `AreaAppPermissions` (
    `Id` BIGINT NOT NULL AUTO_INCREMENT,
    `AreaId` BIGINT NOT NULL,
    PRIMARY KEY (`Id`)
);

CREATE TABLE IF NOT EXISTS `AreaCameraLinkageView` (
    `CompanyId` BIGINT NOT NULL,
    `CompanyCode` VARCHAR(255) NULL,
    `BranchId` BIGINT NOT NULL,
    `AreaId` BIGINT NOT NULL,
    `AreaType` INT NOT NULL,
    `CameraId` BIGINT NOT NULL,
    `CameraSerial` VARCHAR(255) NULL,
    `CameraName` VARCHAR(255) NULL,
    `RoiId` INT NULL,
    PRIMARY KEY (`CompanyId`)
);

CREATE TABLE IF NOT EXISTS `AreaCameraLinks` (
    `Id` BIGINT NOT NULL AUTO_INCREMENT,
    `AreaId` BIGINT NOT NULL,
    `CameraId` BIGINT NOT NULL,
    PRIMARY KEY (`Id`)
);

CREATE TABLE IF NOT EXISTS `AreaConfigurationSettings` (
    `Id` BIGINT NOT NULL AUTO_INCREMENT,
    `AreaId` BIGINT NOT NULL,
    `CameraLineId` BIGINT NOT NULL,
    PRIMARY KEY (`Id`)
);

CREATE TABLE IF NOT EXISTS `AreaGroupTypes` (
    `Id` CHAR(36) NOT NULL,
    `CompanyId` BIGINT NOT NULL,
    PRIMARY KEY (`Id`)
);

CREATE TABLE IF NOT EXISTS `AreaGroupingConfigurations` (
    `Id` BIGINT NOT NULL AUTO_INCREMENT,
    `ParentAreaId` BIGINT NOT NULL,
    `ChildAreaId` BIGINT NOT NULL,
    PRIMARY KEY (`Id`)
);

CREATE TABLE IF NOT EXISTS `AreaPlots` (
    `Id` BIGINT NOT NULL AUTO_INCREMENT,
    `FloorplanId` BIGINT NOT NULL,
    `AreaId` BIGINT NOT NULL,
    `PlotType` INT NOT NULL,
    PRIMARY KEY (`Id`)
);

CREATE TABLE IF NOT EXISTS `AreaSpaceAmenities` (
    `Id` CHAR(36) NOT NULL,
    `AreaId` BIGINT NOT NULL,
    `CompanyId` BIGINT NOT NULL,
    `Amenity` VARCHAR(255) NULL,
    `UniqueName` VARCHAR(255) NULL,
    PRIMARY KEY (`Id`)
);

CREATE TABLE IF NOT EXISTS `AreaSpaceConfigurations` (
    `Id` CHAR(36) NOT NULL,
    `AreaId` BIGINT NOT NULL,
    `CompanyId` BIGINT NOT NULL,
    `Capacity` INT NOT NULL,
    `BookingTimeGranularity` INT NOT NULL,
    `SpaceDescription` LONGTEXT NULL,
    `IncludeInWorkspaceAutomationApp` TINYINT(1) NOT NULL,
    `Theme` VARCHAR(255) NULL,
    `WifiBssId` VARCHAR(255) NULL,
    `WifiUsername` VARCHAR(255) NULL,
    `WifiPassword` VARCHAR(255) NULL,
    `MainPageDisplayImage` LONGTEXT NULL,
    `AdvertisementVideo` LONGTEXT NULL,
    `CalendarId` VARCHAR(255) NULL,
    `AnalyticsId` VARCHAR(255) NULL,
    `Other` LONGTEXT NULL,
    `ShowServicesButton` TINYINT(1) NOT NULL,
    `ShowDateTime` TINYINT(1) NOT NULL,
    `ShowWifiDetails` TINYINT(1) NOT NULL,
    `ShowTouchlessConfiguration` TINYINT(1) NOT NULL,
    `BookeyStatus` TINYINT(1) NOT NULL,
    `DisplayToggle` TINYINT(1) NOT NULL,
    `Status` TINYINT(1) NOT NULL,
    `EarlyIntervalMinute` INT NOT NULL,
    `EarlyIntervalMinuteMax` INT NOT NULL,
    `BookedTimeBeforeIntervalMinute` INT NOT NULL,
    `ShiftCancelIntervalMinute` INT NOT NULL,
    PRIMARY KEY (`Id`)
);

CREATE TABLE IF NOT EXISTS `AreaSpaceImages` (
    `Id` CHAR(36) NOT NULL,
    `AreaId` BIGINT NOT NULL,
    `ImagePath` LONGTEXT NULL,
    `CompanyIcon` VARCHAR(255) NULL,
    `MainPageDisplayImages` LONGTEXT NULL,
    PRIMARY KEY (`Id`)
);

CREATE TABLE IF NOT EXISTS `AreaUsageSessions` (
    `SessionId` BIGINT NOT NULL AUTO_INCREMENT,
    `AreaId` BIGINT NOT NULL,
    `SessionStartDateTime` DATETIME(6) NULL,
    `SessionEndDateTime` DATETIME(6) NULL,
    `SessionDuration` INT NOT NULL,
    PRIMARY KEY (`SessionId`)
);

CREATE TABLE IF NOT EXISTS `AreaUsageSessionsSummaries` (
    `Id` BIGINT NOT NULL AUTO_INCREMENT,
    `SessionId` BIGINT NULL,
    `AreaId` BIGINT NOT NULL,
    `BookingId` BIGINT NULL,
    `MeetingStartDateTime` DATETIME(6) NULL,
    `MeetingEndDateTime` DATETIME(6) NULL,
    `MeetingDuration` INT NOT NULL,
    `MeetingStatus` LONGTEXT NULL,
    `MeetingAvgOccupancy` DOUBLE NOT NULL,
    PRIMARY KEY (`Id`)
);

CREATE TABLE IF NOT EXISTS `BookingSchedules` (
    `Id` CHAR(36) NOT NULL,
    `BookingId` BIGINT NOT NULL,
    `SiteId` BIGINT NOT NULL,
    `LocationId` BIGINT NOT NULL,
    `AreaId` BIGINT NOT NULL,
    `UserId` BIGINT NOT NULL,
    `BookingTitle` VARCHAR(255) NULL,
    `BookingStartDateTime` DATETIME(6) NOT NULL,
    `BookingStartDateTimeUtc` DATETIME(6) NOT NULL,
    `BookingDuration` BIGINT NOT NULL,
    `BookingTypeEnum` INT NOT NULL,
    `BookingStatus` INT NOT NULL,
    `IsPushedToEsl` TINYINT(1) NOT NULL,
    `DagRunIds` LONGTEXT NULL,
    PRIMARY KEY (`Id`)
);

CREATE TABLE IF NOT EXISTS `BranchCurrentLocalTimeInfo` (
    `BranchId` BIGINT NOT NULL,
    `CurrentLocalTime` DATETIME(6) NULL,
    `CurrentUtcTime` DATETIME(6) NULL,
    `CompletedValueTimestamp` DATETIME(6) NULL,
    `CompletedDay` INT NOT NULL DEFAULT 0,
    `LastHourEndTime` DATETIME(6) NULL,
    `EndTime` VARCHAR(32) NULL,
    PRIMARY KEY (`BranchId`)
);

CREATE TABLE IF NOT EXISTS `BranchWorkspaceDetails` (
    `Id` BIGINT NOT NULL AUTO_INCREMENT,
    `WorkspacePeriodId` BIGINT NOT NULL,
    `BranchId` BIGINT NOT NULL,
    PRIMARY KEY (`Id`)
);

CREATE TABLE IF NOT EXISTS `BusBusTripLink` (
    `Id` CHAR(36) NOT NULL,
    `BusTripId` CHAR(36) NOT NULL,
    `Serial` VARCHAR(255) NULL,
    `Date` DATETIME(6) NOT NULL,
    PRIMARY KEY (`Id`)
);

CREATE TABLE IF NOT EXISTS `BusRoutes` (
    `Id` CHAR(36) NOT NULL,
    `CompanyId` BIGINT NOT NULL,
    `IsActive` TINYINT(1) NOT NULL,
    `IsDeleted` INT NOT NULL,
    PRIMARY KEY (`Id`)
);

CREATE TABLE IF NOT EXISTS `BusSiteIdView` (
    `Serial` VARCHAR(255) NULL,
    `BranchId` BIGINT NULL,
    `BusId` CHAR(36) NULL
);

CREATE TABLE IF NOT EXISTS `BusStations` (
    `Id` CHAR(36) NOT NULL,
    `CompanyId` BIGINT NOT NULL DEFAULT 0,
    `Name` VARCHAR(255) NULL,
    PRIMARY KEY (`Id`)
);

CREATE TABLE IF NOT EXISTS `BusTicketSalesDatas` (
    `Id` CHAR(36) NOT NULL,
    `BusTicketSalesDateId` BIGINT NOT NULL,
    `BusTripId` CHAR(36) NOT NULL,
    `BusStationId` CHAR(36) NOT NULL,
    `TicketSoldDateTime` DATETIME(6) NOT NULL,
    `IsActive` TINYINT(1) NOT NULL,
    `CalDate` DATETIME(6) NULL,
    PRIMARY KEY (`Id`)
);

CREATE TABLE IF NOT EXISTS `BusTripStationLinks` (
    `Id` CHAR(36) NOT NULL,
    `BusTripId` CHAR(36) NOT NULL,
    `BusStationId` CHAR(36) NOT NULL,
    `ScheduledStartTime` DATETIME(6) NOT NULL,
    PRIMARY KEY (`Id`)
);

CREATE TABLE IF NOT EXISTS `BusTripStations` (
    `Id` CHAR(36) NOT NULL,
    `IsActive` TINYINT(1) NOT NULL,
    PRIMARY KEY (`Id`)
);

CREATE TABLE IF NOT EXISTS `BusTrips` (
    `Id` CHAR(36) NOT NULL,
    `BusRouteId` CHAR(36) NOT NULL,
    `Date` DATETIME(6) NOT NULL,
    `IsActive` TINYINT(1) NOT NULL,
    `IsDeleted` INT NOT NULL,
    PRIMARY KEY (`Id`)
);

CREATE TABLE IF NOT EXISTS `CameraLineSettings` (
    `Id` BIGINT NOT NULL AUTO_INCREMENT,
    `CameraId` BIGINT NOT NULL,
    PRIMARY KEY (`Id`)
);

CREATE TABLE IF NOT EXISTS `ClientUserAccessibleSiteListView` (
    `UserId` BIGINT NOT NULL,
    `CompanyId` BIGINT NOT NULL,
    PRIMARY KEY (`UserId`)
);

CREATE TABLE IF NOT EXISTS `Companies` (
    `Id` BIGINT NOT NULL AUTO_INCREMENT,
    `CompanyName` VARCHAR(255) NULL,
    `CompanyCode` VARCHAR(255) NULL,
    `IsDeleted` TINYINT(1) NOT NULL,
    `FensaTix` TINYINT(1) NOT NULL,
    `UserId` BIGINT NULL,
    PRIMARY KEY (`Id`)
);

CREATE TABLE IF NOT EXISTS `CompanyBusPostProcessLogs` (
    `Id` BIGINT NOT NULL AUTO_INCREMENT,
    `CompanyId` BIGINT NOT NULL,
    `ServerGuid` VARCHAR(255) NULL,
    `Status` INT NOT NULL,
    `Message` LONGTEXT NULL,
    `FileUrl` LONGTEXT NULL,
    `ProcessedDate` DATETIME(6) NOT NULL,
    `TriggerDateTime` DATETIME(6) NOT NULL,
    PRIMARY KEY (`Id`)
);

CREATE TABLE IF NOT EXISTS `CompanyBusPostProcesses` (
    `Id` BIGINT NOT NULL AUTO_INCREMENT,
    `CompanyId` BIGINT NOT NULL,
    `NeedPostProcess` TINYINT(1) NOT NULL,
    `CreatedDate` DATETIME(6) NOT NULL,
    PRIMARY KEY (`Id`)
);

CREATE TABLE IF NOT EXISTS `CompanyDeviceUsageBills` (
    `Id` BIGINT NOT NULL AUTO_INCREMENT,
    `CompanyId` BIGINT NOT NULL,
    `PeriodStartUtcDateTime` DATETIME(6) NOT NULL,
    `PeriodEndUtcDateTime` DATETIME(6) NOT NULL,
    PRIMARY KEY (`Id`)
);

CREATE TABLE IF NOT EXISTS `CompanyEmailOutpostServers` (
    `Id` BIGINT NOT NULL AUTO_INCREMENT,
    `CompanyId` BIGINT NOT NULL,
    PRIMARY KEY (`Id`)
);

CREATE TABLE IF NOT EXISTS `CompanySettings` (
    `CompanyId` BIGINT NOT NULL,
    `FirstDayOfWeek` VARCHAR(255) NULL,
    `FinancialWeekDate` VARCHAR(255) NULL,
    `DisabledWifiModule` TINYINT(1) NOT NULL,
    `HideDeviceSsid` TINYINT(1) NOT NULL,
    `DisabledWifiCounting` TINYINT(1) NOT NULL,
    `ViewV9layout` TINYINT(1) NOT NULL,
    `AccType` INT NOT NULL,
    `IsUsingAd` TINYINT(1) NOT NULL,
    `Adid` VARCHAR(255) NULL,
    `SmtpServer` VARCHAR(255) NULL,
    `SmtpPort` INT NULL,
    `SmtpRequiredAuthentication` TINYINT(1) NULL,
    `SmtpUseSsl` INT NULL,
    `SmtpFrom` VARCHAR(255) NULL,
    `SmtpUsername` VARCHAR(255) NULL,
    `SmtpPassword` VARCHAR(255) NULL,
    PRIMARY KEY (`CompanyId`)
);

CREATE TABLE IF NOT EXISTS `CompanySiteAreaDeviceView` (
    `CompanyId` BIGINT NOT NULL,
    `CompanyCode` VARCHAR(255) NULL,
    `CompanyName` VARCHAR(255) NULL,
    `CompanyNames` LONGTEXT NULL,
    `BranchId` BIGINT NOT NULL,
    `BranchCode` VARCHAR(255) NULL,
    `BranchName` VARCHAR(255) NULL,
    `BranchNames` LONGTEXT NULL,
    `AreaId` BIGINT NULL,
    `AreaName` VARCHAR(255) NULL,
    `AreaNames` LONGTEXT NULL,
    `IsAreaExist` TINYINT(1) NULL,
    `CameraId` BIGINT NOT NULL,
    `CameraName` VARCHAR(255) NULL,
    `Serial` VARCHAR(255) NULL,
    `CompanySerial` VARCHAR(255) NULL
);

CREATE TABLE IF NOT EXISTS `CompanySupportContractSubscriptions` (
    `Id` BIGINT NOT NULL AUTO_INCREMENT,
    `ServerGuid` VARCHAR(255) NULL,
    `CompanyId` BIGINT NOT NULL,
    `PlanId` BIGINT NOT NULL,
    `StartedUtcDateTime` DATETIME(6) NOT NULL,
    `EndedUtcDateTime` DATETIME(6) NULL,
    PRIMARY KEY (`Id`)
);

CREATE TABLE IF NOT EXISTS `ConfigurationUserGroups` (
    `Id` BIGINT NOT NULL AUTO_INCREMENT,
    `CompanyId` BIGINT NOT NULL,
    PRIMARY KEY (`Id`)
);

CREATE TABLE IF NOT EXISTS `CounterAllocationHistories` (
    `Id` BIGINT NOT NULL AUTO_INCREMENT,
    PRIMARY KEY (`Id`)
);

CREATE TABLE IF NOT EXISTS `CounterEnvironmentConstraintOptions` (
    `Id` BIGINT NOT NULL AUTO_INCREMENT,
    PRIMARY KEY (`Id`)
);

CREATE TABLE IF NOT EXISTS `CounterEnvironmentConstraints` (
    `Id` BIGINT NOT NULL AUTO_INCREMENT,
    `Serial` VARCHAR(255) NULL,
    PRIMARY KEY (`Id`)
);

CREATE TABLE IF NOT EXISTS `CounterHealthChecks` (
    `Id` BIGINT NOT NULL AUTO_INCREMENT,
    `ServerGuid` VARCHAR(255) NULL,
    `Serial` VARCHAR(255) NULL,
    `CompanySerial` VARCHAR(255) NULL,
    `CompanyCode` VARCHAR(255) NULL,
    `CompanyName` VARCHAR(255) NULL,
    `BranchId` BIGINT NOT NULL,
    `BranchCode` VARCHAR(255) NULL,
    `BranchName` VARCHAR(255) NULL,
    `CameraName` VARCHAR(255) NULL,
    `AuditStage` INT NOT NULL,
    `VerificationTuner` VARCHAR(255) NULL,
    `VerificationTunerOdooUserId` BIGINT NULL,
    `AllocationDateTime` DATETIME(6) NULL,
    `VerificationStartDateTime` DATETIME(6) NULL,
    `CounterVerifiedDateTime` DATETIME(6) NULL,
    `LastHeartBeat` BIGINT NOT NULL,
    `LastHeartBeatDateTime` DATETIME(6) NULL,
    `UtclastHeartBeatDateTime` DATETIME(6) NULL,
    PRIMARY KEY (`Id`)
);

CREATE TABLE IF NOT EXISTS `CounterUsageConfigurations` (
    `Id` BIGINT NOT NULL AUTO_INCREMENT,
    `ServerGuid` VARCHAR(255) NULL,
    `CounterSerial` VARCHAR(255) NULL,
    `UsageType` INT NOT NULL,
    `IsDeleted` TINYINT(1) NOT NULL,
    PRIMARY KEY (`Id`)
);

CREATE TABLE IF NOT EXISTS `CustomDashboardWidgets` (
    `Id` BIGINT NOT NULL AUTO_INCREMENT,
    PRIMARY KEY (`Id`)
);

CREATE TABLE IF NOT EXISTS `CustomReports` (
    `Id` BIGINT NOT NULL AUTO_INCREMENT,
    `UserId` BIGINT NULL,
    PRIMARY KEY (`Id`)
);

CREATE TABLE IF NOT EXISTS `DataSyncs` (
    `Id` BIGINT NOT NULL AUTO_INCREMENT,
    `DataType` VARCHAR(255) NULL,
    `Value` LONGTEXT NULL,
    `ServerGuid` VARCHAR(255) NULL,
    `ReferenceKey` VARCHAR(255) NULL,
    `ActionFrom` VARCHAR(255) NULL,
    `EntryDateTime` DATETIME(6) NOT NULL,
    `IsSync` TINYINT(1) NOT NULL,
    `UpdatedDateTime` DATETIME(6) NULL,
    PRIMARY KEY (`Id`)
);

CREATE TABLE IF NOT EXISTS `DateCommentDetails` (
    `Id` BIGINT NOT NULL AUTO_INCREMENT,
    `UserCommentId` BIGINT NOT NULL,
    `StartUtcDateTime` DATETIME(6) NOT NULL,
    `EndUtcDateTime` DATETIME(6) NOT NULL,
    PRIMARY KEY (`Id`)
);

CREATE TABLE IF NOT EXISTS `DeviceListView` (
    `Serial` VARCHAR(255) NOT NULL,
    `CameraName` VARCHAR(255) NULL,
    `ServerGuid` VARCHAR(255) NULL,
    `CompanyId` BIGINT NOT NULL,
    `BranchId` BIGINT NOT NULL,
    `IsVerified` TINYINT(1) NOT NULL,
    `LastAllocationDateTime` DATETIME(6) NULL,
    `LastHeartBeatDateTime` DATETIME(6) NULL,
    `TunedDate` DATETIME(6) NOT NULL,
    PRIMARY KEY (`Serial`)
);

CREATE TABLE IF NOT EXISTS `DevicePathmapStatus` (
    `Id` BIGINT NOT NULL AUTO_INCREMENT,
    `DeviceSerial` VARCHAR(255) NULL,
    `State` INT NOT NULL,
    `Remark` LONGTEXT NULL,
    `CollectionStartUtcDateTime` DATETIME(6) NULL,
    `CollectionEndUtcDateTime` DATETIME(6) NULL,
    `CreatedUtcDateTime` DATETIME(6) NOT NULL,
    `UpdatedUtcDateTime` DATETIME(6) NOT NULL,
    PRIMARY KEY (`Id`)
);

CREATE TABLE IF NOT EXISTS `DevicePlots` (
    `Id` BIGINT NOT NULL AUTO_INCREMENT,
    `FloorplanId` BIGINT NOT NULL,
    `DeviceId` VARCHAR(255) NULL,
    `DeviceSerial` VARCHAR(255) NULL,
    PRIMARY KEY (`Id`)
);

CREATE TABLE IF NOT EXISTS `DeviceProfileDetails` (
    `Id` BIGINT NOT NULL AUTO_INCREMENT,
    `ServerGuid` VARCHAR(255) NULL,
    `DeviceSerial` VARCHAR(255) NULL,
    `DeviceProfileId` VARCHAR(255) NULL,
    PRIMARY KEY (`Id`)
);

CREATE TABLE IF NOT EXISTS `DeviceTrackers` (
    `Id` BIGINT NOT NULL AUTO_INCREMENT,
    `CompanySerial` VARCHAR(255) NOT NULL,
    `Serial` VARCHAR(255) NULL,
    PRIMARY KEY (`CompanySerial`),
    UNIQUE KEY `UX_DeviceTrackers_Id` (`Id`)
);

CREATE TABLE IF NOT EXISTS `DeviceUsages` (
    `Id` BIGINT NOT NULL AUTO_INCREMENT,
    `CompanyId` BIGINT NOT NULL,
    `DeviceSerial` VARCHAR(255) NULL,
    `ProductType` INT NOT NULL,
    `StartedUtcDateTime` DATETIME(6) NOT NULL,
    `EndedUtcDateTime` DATETIME(6) NULL,
    PRIMARY KEY (`Id`)
);

CREATE TABLE IF NOT EXISTS `DeviceVerificationDetails` (
    `Id` BIGINT NOT NULL AUTO_INCREMENT,
    `Serial` VARCHAR(255) NULL,
    `AuditStage` INT NULL,
    `AuditStageUpdateDateTime` DATETIME(6) NULL,
    `Qualification` INT NULL,
    `Readiness` INT NULL,
    `TuningEndDateTime` DATETIME(6) NULL,
    PRIMARY KEY (`Id`)
);

CREATE TABLE IF NOT EXISTS `EntityCommentDetails` (
    `Id` BIGINT NOT NULL AUTO_INCREMENT,
    `UserCommentId` BIGINT NOT NULL,
    `EntityType` INT NOT NULL,
    `EntityId` VARCHAR(255) NULL,
    PRIMARY KEY (`Id`)
);

CREATE TABLE IF NOT EXISTS `EslAreaSpaceLinks` (
    `Id` CHAR(36) NOT NULL,
    `AreaId` BIGINT NOT NULL,
    `EslId` CHAR(36) NOT NULL,
    PRIMARY KEY (`Id`)
);

CREATE TABLE IF NOT EXISTS `EslCustomFieldTemplateLinks` (
    `Id` BIGINT NOT NULL AUTO_INCREMENT,
    `EslCustomFieldId` BIGINT NOT NULL,
    PRIMARY KEY (`Id`)
);

CREATE TABLE IF NOT EXISTS `EslCustomFieldValues` (
    `Id` BIGINT NOT NULL AUTO_INCREMENT,
    `EslCustomFieldId` BIGINT NOT NULL,
    PRIMARY KEY (`Id`)
);

CREATE TABLE IF NOT EXISTS `EslCustomFields` (
    `Id` BIGINT NOT NULL AUTO_INCREMENT,
    `CompanyId` BIGINT NOT NULL,
    `UserId` BIGINT NULL,
    PRIMARY KEY (`Id`)
);

CREATE TABLE IF NOT EXISTS `EslTags` (
    `Id` CHAR(36) NOT NULL,
    `BranchId` BIGINT NULL,
    `Serial` VARCHAR(255) NULL,
    `CounterSerial` VARCHAR(255) NULL,
    `ProductId` BIGINT NULL,
    `EsltemplateId` BIGINT NULL,
    PRIMARY KEY (`Id`)
);

CREATE TABLE IF NOT EXISTS `EslactionLogs` (
    `Id` BIGINT NOT NULL AUTO_INCREMENT,
    `EslActionId` INT NOT NULL DEFAULT 0,
    `EslSerial` VARCHAR(255) NULL,
    `UserId` BIGINT NOT NULL DEFAULT 0,
    `ActionDateTime` DATETIME(6) NOT NULL DEFAULT CURRENT_TIMESTAMP(6),
    PRIMARY KEY (`Id`)
);

CREATE TABLE IF NOT EXISTS `Esltemplates` (
    `Id` BIGINT NOT NULL AUTO_INCREMENT,
    `CompanyCode` VARCHAR(255) NULL,
    `UserId` BIGINT NULL,
    `TemplateName` VARCHAR(255) NULL,
    `EslModel` INT NOT NULL DEFAULT 0,
    `UsageType` INT NOT NULL DEFAULT 0,
    `TemplateJsonObject` LONGTEXT NULL,
    PRIMARY KEY (`Id`)
);

CREATE TABLE IF NOT EXISTS `FfareaMinuteOccupancyValues` (
    `Id` BIGINT NOT NULL AUTO_INCREMENT,
    `AreaId` BIGINT NOT NULL,
    `ValueDateTime` DATETIME(6) NOT NULL,
    `Occupancy` INT NOT NULL,
    `PreCountOccupancy` INT NOT NULL,
    `PlcountOccupancy` INT NOT NULL,
    PRIMARY KEY (`Id`)
);

CREATE TABLE IF NOT EXISTS `Ffareas` (
    `Id` BIGINT NOT NULL AUTO_INCREMENT,
    `BranchId` BIGINT NOT NULL,
    `Name` VARCHAR(255) NULL,
    `AreaCode` VARCHAR(255) NULL,
    `AreaType` INT NOT NULL,
    `AreaGroupTypeId` CHAR(36) NULL,
    `FollowSiteOperatingHour` TINYINT(1) NOT NULL,
    `IsDeleted` TINYINT(1) NOT NULL,
    PRIMARY KEY (`Id`)
);

CREATE TABLE IF NOT EXISTS `FfbranchMinuteCarOccupancyValues` (
    `Id` BIGINT NOT NULL AUTO_INCREMENT,
    `BranchId` BIGINT NOT NULL,
    `ValueDateTime` DATETIME(6) NOT NULL,
    `Occupancy` INT NOT NULL,
    PRIMARY KEY (`Id`)
);

CREATE TABLE IF NOT EXISTS `FfbranchMinuteOccupancyValues` (
    `Id` BIGINT NOT NULL AUTO_INCREMENT,
    `BranchId` BIGINT NOT NULL,
    `ValueDateTime` DATETIME(6) NOT NULL,
    `Occupancy` INT NOT NULL,
    `PreCountOccupancy` INT NOT NULL,
    `PlcountOccupancy` INT NOT NULL,
    PRIMARY KEY (`Id`)
);

CREATE TABLE IF NOT EXISTS `FfbranchMinuteStaffOccupancyValues` (
    `Id` BIGINT NOT NULL AUTO_INCREMENT,
    `BranchId` BIGINT NOT NULL,
    `ValueDateTime` DATETIME(6) NOT NULL,
    `ValueTimestamp` DATETIME(6) NOT NULL,
    `Occupancy` INT NOT NULL,
    `PreCountOccupancy` INT NOT NULL,
    `PlcountOccupancy` INT NOT NULL,
    PRIMARY KEY (`Id`)
);

CREATE TABLE IF NOT EXISTS `FfbranchOperatingHourArchives` (
    `Id` BIGINT NOT NULL AUTO_INCREMENT,
    `BranchId` BIGINT NOT NULL,
    `Day` INT NOT NULL,
    `StartTime` DATETIME(6) NOT NULL,
    `EndTime` DATETIME(6) NOT NULL,
    `IsDayOff` TINYINT(1) NOT NULL,
    `CreatedDateTime` DATETIME(6) NOT NULL,
    PRIMARY KEY (`Id`)
);

CREATE TABLE IF NOT EXISTS `FfbranchOperatingHours` (
    `Id` BIGINT NOT NULL AUTO_INCREMENT,
    `BranchId` BIGINT NOT NULL,
    `AreaId` BIGINT NOT NULL,
    `Day` INT NOT NULL,
    `StartTime` DATETIME(6) NOT NULL,
    `EndTime` DATETIME(6) NOT NULL,
    `IsDayOff` TINYINT(1) NOT NULL,
    PRIMARY KEY (`Id`)
);

CREATE TABLE IF NOT EXISTS `FfbranchSpecialOperatingHours` (
    `Id` BIGINT NOT NULL AUTO_INCREMENT,
    `BranchId` BIGINT NOT NULL,
    `Date` DATETIME(6) NOT NULL,
    `StartTime` DATETIME(6) NOT NULL,
    `EndTime` DATETIME(6) NOT NULL,
    `IsDayOff` TINYINT(1) NOT NULL,
    `Comment` LONGTEXT NULL,
    PRIMARY KEY (`Id`)
);

CREATE TABLE IF NOT EXISTS `FfbranchSummaryDailyReports` (
    `Id` BIGINT NOT NULL AUTO_INCREMENT,
    `BranchId` BIGINT NOT NULL,
    `Date` BIGINT NOT NULL,
    `ValueIn` INT NOT NULL,
    `ValueOut` INT NOT NULL,
    `AggregationStatus` BIGINT NOT NULL,
    PRIMARY KEY (`Id`)
);

CREATE TABLE IF NOT EXISTS `FfbranchSummaryHourlyReports` (
    `Id` BIGINT NOT NULL AUTO_INCREMENT,
    `BranchId` BIGINT NOT NULL,
    `ValueDateTime` DATETIME(6) NOT NULL,
    `ValueIn` INT NOT NULL,
    `ValueOut` INT NOT NULL,
    `ValueIn2` INT NULL,
    `ValueOut2` INT NULL,
    `AggregationStatus` BIGINT NOT NULL,
    PRIMARY KEY (`Id`)
);

CREATE TABLE IF NOT EXISTS `Ffbranches` (
    `Id` BIGINT NOT NULL AUTO_INCREMENT,
    `CompanyId` BIGINT NOT NULL,
    `BranchCode` VARCHAR(255) NULL,
    `BranchName` VARCHAR(255) NULL,
    `Timezone` VARCHAR(255) NULL,
    `Offset` VARCHAR(255) NULL,
    `IsDeleted` TINYINT(1) NOT NULL,
    `ActiveCcFareCalFromDate` DATETIME(6) NULL,
    `ActiveCcFareCalToDate` DATETIME(6) NULL,
    `UserId` BIGINT NULL,
    PRIMARY KEY (`Id`)
);

CREATE TABLE IF NOT EXISTS `FfcameraHourlyValues` (
    `ValueDateTime` DATETIME(6) NOT NULL,
    `CameraId` BIGINT NOT NULL,
    PRIMARY KEY (`ValueDateTime`, `CameraId`)
);

CREATE TABLE IF NOT EXISTS `FfcameraSettings` (
    `CameraId` BIGINT NOT NULL,
    `CameraDegree` VARCHAR(255) NULL,
    PRIMARY KEY (`CameraId`)
);

CREATE TABLE IF NOT EXISTS `FfcameraVersions` (
    `Id` BIGINT NOT NULL AUTO_INCREMENT,
    PRIMARY KEY (`Id`)
);

CREATE TABLE IF NOT EXISTS `Ffcameras` (
    `Id` BIGINT NOT NULL AUTO_INCREMENT,
    `BranchId` BIGINT NOT NULL,
    `Serial` VARCHAR(255) NULL,
    `CompanySerial` VARCHAR(255) NULL,
    `CompanyCode` VARCHAR(255) NULL,
    `CameraName` VARCHAR(255) NULL,
    `CameraFirmwareVersion` VARCHAR(255) NULL,
    `CameraScalingFactor` DOUBLE NOT NULL,
    `LastHeartBeat` BIGINT NOT NULL,
    `IsDisabled` TINYINT(1) NOT NULL,
    `IsWifiDisabled` TINYINT(1) NOT NULL,
    `IsWifiModuleDisabled` TINYINT(1) NOT NULL,
    `IsSsidvisible` TINYINT(1) NOT NULL,
    PRIMARY KEY (`Id`)
);

CREATE TABLE IF NOT EXISTS `Ffcommissions` (
    `Id` BIGINT NOT NULL AUTO_INCREMENT,
    `CompanySerial` VARCHAR(255) NULL,
    `Serial` VARCHAR(255) NULL,
    `MacAddress` VARCHAR(255) NULL,
    `ProductCode` VARCHAR(255) NULL,
    `CaseColour` VARCHAR(255) NULL,
    `Cmtype` VARCHAR(255) NULL,
    `Variant` VARCHAR(255) NULL,
    `Grade` VARCHAR(255) NULL,
    `Remark` LONGTEXT NULL,
    `ManufacturingOrderName` VARCHAR(255) NULL,
    `CameraDegree` INT NOT NULL,
    `Status` INT NOT NULL,
    `ProductionStage` BIGINT NOT NULL,
    `OdooUserId` BIGINT NOT NULL,
    `IsRma` TINYINT(1) NOT NULL,
    `UpdatedDateTime` DATETIME(6) NOT NULL,
    PRIMARY KEY (`Id`)
);

CREATE TABLE IF NOT EXISTS `Ffcorridors` (
    `Id` BIGINT NOT NULL AUTO_INCREMENT,
    `BranchId` BIGINT NOT NULL,
    PRIMARY KEY (`Id`)
);

CREATE TABLE IF NOT EXISTS `FfcounterCameraHcs` (
    `Id` BIGINT NOT NULL AUTO_INCREMENT,
    `CompanyCode` VARCHAR(255) NULL,
    PRIMARY KEY (`Id`)
);

CREATE TABLE IF NOT EXISTS `FfpageAccesses` (
    `Id` BIGINT NOT NULL AUTO_INCREMENT,
    `UserId` BIGINT NOT NULL,
    `Page` BIGINT NOT NULL,
    `DefaultUserAccess` TINYINT(1) NOT NULL,
    PRIMARY KEY (`Id`)
);

CREATE TABLE IF NOT EXISTS `FfreportSummaryDailies` (
    `Id` BIGINT NOT NULL AUTO_INCREMENT,
    PRIMARY KEY (`Id`)
);

CREATE TABLE IF NOT EXISTS `Ffservers` (
    `Id` BIGINT NOT NULL AUTO_INCREMENT,
    `ServerGuid` VARCHAR(255) NULL,
    `ServerName` VARCHAR(255) NULL,
    `ServerAddress` VARCHAR(255) NULL,
    PRIMARY KEY (`Id`)
);

CREATE TABLE IF NOT EXISTS `FfuserAccesses` (
    `Id` BIGINT NOT NULL AUTO_INCREMENT,
    `UserId` BIGINT NOT NULL,
    `BranchId` BIGINT NOT NULL,
    PRIMARY KEY (`Id`)
);

CREATE TABLE IF NOT EXISTS `FfverificationStudyReports` (
    `Id` BIGINT NOT NULL AUTO_INCREMENT,
    `FfcameraId` BIGINT NOT NULL,
    PRIMARY KEY (`Id`)
);

CREATE TABLE IF NOT EXISTS `FfvideoSchedules` (
    `Id` BIGINT NOT NULL AUTO_INCREMENT,
    `CompanyCode` VARCHAR(255) NULL,
    PRIMARY KEY (`Id`)
);

CREATE TABLE IF NOT EXISTS `FolderSubscribers` (
    `Id` BIGINT NOT NULL AUTO_INCREMENT,
    `UserId` BIGINT NOT NULL,
    PRIMARY KEY (`Id`)
);

CREATE TABLE IF NOT EXISTS `GeneralActionLogs` (
    `Id` BIGINT NOT NULL AUTO_INCREMENT,
    `UserId` BIGINT NOT NULL,
    PRIMARY KEY (`Id`)
);

CREATE TABLE IF NOT EXISTS `LocationAreaLinks` (
    `Id` BIGINT NOT NULL AUTO_INCREMENT,
    `LocationId` BIGINT NOT NULL,
    `AreaId` BIGINT NOT NULL,
    PRIMARY KEY (`Id`)
);

CREATE TABLE IF NOT EXISTS `Locations` (
    `Id` BIGINT NOT NULL AUTO_INCREMENT,
    `CompanyId` BIGINT NOT NULL,
    `Name` VARCHAR(255) NULL,
    `IsDeleted` TINYINT(1) NOT NULL,
    PRIMARY KEY (`Id`)
);

CREATE TABLE IF NOT EXISTS `MacExclusions` (
    `Id` BIGINT NOT NULL AUTO_INCREMENT,
    `BranchId` BIGINT NOT NULL,
    PRIMARY KEY (`Id`)
);

CREATE TABLE IF NOT EXISTS `MagicMirrorCompanyLinks` (
    `RowId` BIGINT NOT NULL AUTO_INCREMENT,
    PRIMARY KEY (`RowId`)
);

CREATE TABLE IF NOT EXISTS `MeshHubDetails` (
    `Id` VARCHAR(255) NOT NULL,
    `CompanySerial` VARCHAR(255) NULL,
    `Imei` VARCHAR(255) NULL,
    `CreatedUtcdateTime` DATETIME(6) NOT NULL,
    `LastUpdatedUtcdateTime` DATETIME(6) NOT NULL,
    PRIMARY KEY (`Id`)
);

CREATE TABLE IF NOT EXISTS `MetricDefinitions` (
    `Id` BIGINT NOT NULL AUTO_INCREMENT,
    `ServerGuid` CHAR(36) NOT NULL,
    `CompanyId` BIGINT NOT NULL,
    `MetricCode` VARCHAR(255) NULL,
    `ThresholdCount` INT NOT NULL,
    `ThresholdDefinition` LONGTEXT NULL,
    `IsCreatedOnClientServer` TINYINT(1) NOT NULL,
    `IsDeleted` TINYINT(1) NOT NULL,
    `CreatedDateTime` DATETIME(6) NOT NULL,
    `UpdatedDatetime` DATETIME(6) NOT NULL,
    `DeletedDateTime` DATETIME(6) NULL,
    PRIMARY KEY (`Id`)
);

CREATE TABLE IF NOT EXISTS `MetricThresholdConfigurations` (
    `Id` BIGINT NOT NULL AUTO_INCREMENT,
    `MetricDefinitionId` BIGINT NOT NULL,
    `ServerGuid` CHAR(36) NOT NULL,
    `Type` INT NULL,
    `TypeId` VARCHAR(255) NULL,
    `ThresholdValue` DOUBLE NOT NULL,
    `IsDefault` TINYINT(1) NOT NULL,
    `IsCreatedOnClientServer` TINYINT(1) NOT NULL,
    `IsDeleted` TINYINT(1) NOT NULL,
    `CreatedDateTime` DATETIME(6) NOT NULL,
    `UpdatedDateTime` DATETIME(6) NOT NULL,
    PRIMARY KEY (`Id`)
);

CREATE TABLE IF NOT EXISTS `NotificationMessages` (
    `Id` CHAR(36) NOT NULL,
    `MessageContent` LONGTEXT NULL,
    `NotificationDateTime` DATETIME(6) NULL,
    PRIMARY KEY (`Id`)
);

CREATE TABLE IF NOT EXISTS `NotificationRecipients` (
    `Id` BIGINT NOT NULL AUTO_INCREMENT,
    `UserGroupId` BIGINT NOT NULL,
    PRIMARY KEY (`Id`)
);

CREATE TABLE IF NOT EXISTS `NotificationUserLinks` (
    `Id` CHAR(36) NOT NULL,
    `NotificationMessageId` CHAR(36) NOT NULL,
    `UserId` BIGINT NULL,
    `DeviceId` VARCHAR(255) NULL,
    `ReadStatus` INT NOT NULL,
    `ReadStatusUpdatedDateTime` DATETIME(6) NULL,
    `NotificationReadSource` INT NOT NULL,
    PRIMARY KEY (`Id`)
);

CREATE TABLE IF NOT EXISTS `OccupancyDataManualLogs` (
    `Id` BIGINT NOT NULL AUTO_INCREMENT,
    `BranchId` BIGINT NOT NULL,
    `DataId` VARCHAR(255) NULL,
    `DataLevel` INT NOT NULL,
    `Value` INT NOT NULL,
    `Status` TINYINT(1) NOT NULL,
    `ErrorMessage` LONGTEXT NULL,
    `ModifiedDate` DATETIME(6) NOT NULL,
    PRIMARY KEY (`Id`)
);

CREATE TABLE IF NOT EXISTS `OptimizedDeviceTrackerView` (
    `CompanySerial` VARCHAR(255) NOT NULL,
    `CompanyId` BIGINT NOT NULL,
    PRIMARY KEY (`CompanySerial`)
);

CREATE TABLE IF NOT EXISTS `PrecountTrainLogs` (
    `RowId` BIGINT NOT NULL AUTO_INCREMENT,
    `Type` INT NOT NULL,
    `TypeId` BIGINT NOT NULL,
    `PrecountType` INT NOT NULL,
    `PrecountTrainingStatus` INT NOT NULL,
    `Log` LONGTEXT NULL,
    `CreateDateTime` DATETIME(6) NOT NULL,
    PRIMARY KEY (`RowId`)
);

CREATE TABLE IF NOT EXISTS `PredictiveAnalyzationValues` (
    `Id` BIGINT NOT NULL AUTO_INCREMENT,
    `CompanyId` BIGINT NOT NULL,
    `BranchId` BIGINT NOT NULL,
    `AreaId` BIGINT NOT NULL,
    `CameraSerial` VARCHAR(255) NULL,
    `MetricCode` VARCHAR(255) NULL,
    `TimeGranularity` VARCHAR(255) NULL,
    `CreatedDateTime` DATETIME(6) NOT NULL,
    `PredictionDateTime` DATETIME(6) NOT NULL,
    `Prediction` DOUBLE NOT NULL,
    `PredictionLower` DOUBLE NOT NULL,
    `PredictionUpper` DOUBLE NOT NULL,
    `ConfidenceLevel` INT NOT NULL,
    PRIMARY KEY (`Id`)
);

CREATE TABLE IF NOT EXISTS `ProductBrands` (
    `Id` BIGINT NOT NULL AUTO_INCREMENT,
    `CompanyId` BIGINT NOT NULL,
    PRIMARY KEY (`Id`)
);

CREATE TABLE IF NOT EXISTS `ProductCategories` (
    `Id` BIGINT NOT NULL AUTO_INCREMENT,
    `CompanyId` BIGINT NOT NULL,
    PRIMARY KEY (`Id`)
);

CREATE TABLE IF NOT EXISTS `ProductDetails` (
    `Id` BIGINT NOT NULL AUTO_INCREMENT,
    `ManufacturingProductCode` VARCHAR(255) NULL,
    `ProductDisplayName` VARCHAR(255) NULL,
    PRIMARY KEY (`Id`)
);

CREATE TABLE IF NOT EXISTS `ProductSupportServicePrices` (
    `Id` BIGINT NOT NULL AUTO_INCREMENT,
    `ServicePlanId` BIGINT NOT NULL,
    `ProductType` INT NOT NULL,
    `Price` DECIMAL(18,2) NOT NULL,
    PRIMARY KEY (`Id`)
);

CREATE TABLE IF NOT EXISTS `Products` (
    `Id` BIGINT NOT NULL AUTO_INCREMENT,
    `CompanyId` BIGINT NOT NULL,
    PRIMARY KEY (`Id`)
);

CREATE TABLE IF NOT EXISTS `PublicHolidayConfigurations` (
    `Id` BIGINT NOT NULL AUTO_INCREMENT,
    `CompanyId` BIGINT NOT NULL,
    `PublicHolidayDateTime` DATETIME(6) NOT NULL,
    PRIMARY KEY (`Id`)
);

CREATE TABLE IF NOT EXISTS `PublicHolidayLinks` (
    `Id` BIGINT NOT NULL AUTO_INCREMENT,
    `PublicHolidayId` BIGINT NOT NULL,
    `GranularityType` INT NOT NULL,
    `GranularityId` BIGINT NOT NULL,
    PRIMARY KEY (`Id`)
);

CREATE TABLE IF NOT EXISTS `PulsarItems` (
    `RowId` BIGINT NOT NULL AUTO_INCREMENT,
    PRIMARY KEY (`RowId`)
);

CREATE TABLE IF NOT EXISTS `QueuePredictions` (
    `Id` BIGINT NOT NULL AUTO_INCREMENT,
    `CompanyId` BIGINT NOT NULL,
    `BranchId` BIGINT NOT NULL,
    `AreaId` BIGINT NOT NULL,
    `CreatedDateTime` DATETIME(6) NOT NULL,
    `PredictionDateTime` DATETIME(6) NOT NULL,
    `ArrivalRate` DOUBLE NOT NULL,
    `ServiceRate` DOUBLE NOT NULL,
    `NumberOfCashiers` INT NOT NULL,
    `SalesConversion` DOUBLE NOT NULL,
    `ShoppingDuration` DOUBLE NOT NULL,
    `PredictionMethod` VARCHAR(255) NULL,
    `PredictionQueueTime` DOUBLE NOT NULL,
    `PredictionQueueLength` DOUBLE NOT NULL,
    `PredictionQueueAndServeTime` DOUBLE NOT NULL,
    PRIMARY KEY (`Id`)
);

CREATE TABLE IF NOT EXISTS `ReportDashboardTagTypes` (
    `Id` BIGINT NOT NULL AUTO_INCREMENT,
    `CompanyId` BIGINT NOT NULL,
    PRIMARY KEY (`Id`)
);

CREATE TABLE IF NOT EXISTS `ReportDashboardTags` (
    `Id` BIGINT NOT NULL AUTO_INCREMENT,
    `CompanyId` BIGINT NOT NULL,
    PRIMARY KEY (`Id`)
);

CREATE TABLE IF NOT EXISTS `ReportSchedulerSettings` (
    `Id` BIGINT NOT NULL AUTO_INCREMENT,
    `Name` VARCHAR(255) NULL,
    `ReportId` BIGINT NOT NULL,
    `Frequency` BIGINT NOT NULL,
    `FrequencyValue` LONGTEXT NULL,
    `Schedule` DATETIME(6) NOT NULL,
    `Active` TINYINT(1) NOT NULL,
    `OutputTemplate` LONGTEXT NULL,
    `Recipients` LONGTEXT NULL,
    `ReportPeriod` BIGINT NOT NULL DEFAULT 0,
    `CompanyId` BIGINT NOT NULL DEFAULT 0,
    PRIMARY KEY (`Id`)
);

CREATE TABLE IF NOT EXISTS `Roiview` (
    `RoiId` INT NOT NULL,
    `AreaId` BIGINT NOT NULL,
    `CameraId` BIGINT NOT NULL,
    `LineNumber` INT NOT NULL,
    `IsInLine` TINYINT(1) NOT NULL
);

CREATE TABLE IF NOT EXISTS `RuleActions` (
    `Id` BIGINT NOT NULL AUTO_INCREMENT,
    PRIMARY KEY (`Id`)
);

CREATE TABLE IF NOT EXISTS `RuleEngineActions` (
    `Id` BIGINT NOT NULL AUTO_INCREMENT,
    `RuleId` BIGINT NOT NULL,
    `Gateway` INT NOT NULL,
    `Payload` LONGTEXT NULL,
    PRIMARY KEY (`Id`)
);

CREATE TABLE IF NOT EXISTS `RuleTriggerConditions` (
    `Id` BIGINT NOT NULL AUTO_INCREMENT,
    PRIMARY KEY (`Id`)
);

CREATE TABLE IF NOT EXISTS `Rules` (
    `Id` BIGINT NOT NULL AUTO_INCREMENT,
    `CompanyId` BIGINT NOT NULL,
    `IsActive` TINYINT(1) NOT NULL,
    `Params` LONGTEXT NULL,
    `RuleType` INT NOT NULL DEFAULT 0,
    PRIMARY KEY (`Id`)
);

CREATE TABLE IF NOT EXISTS `SalesTransactions` (
    `Id` BIGINT NOT NULL AUTO_INCREMENT,
    `BranchId` BIGINT NOT NULL,
    `Date` DATETIME(6) NOT NULL,
    `TransactionCount` INT NOT NULL,
    `SalesAmount` DOUBLE NOT NULL,
    PRIMARY KEY (`Id`)
);

CREATE TABLE IF NOT EXISTS `ScheduledNotifications` (
    `Id` BIGINT NOT NULL AUTO_INCREMENT,
    PRIMARY KEY (`Id`)
);

CREATE TABLE IF NOT EXISTS `ServerIdentifications` (
    `Guid` VARCHAR(255) NOT NULL,
    PRIMARY KEY (`Guid`)
);

CREATE TABLE IF NOT EXISTS `SiteDailyDataView` (
    `Day` DATETIME(6) NOT NULL,
    `CompanyId` BIGINT NOT NULL,
    PRIMARY KEY (`Day`)
);

CREATE TABLE IF NOT EXISTS `SiteFloorplanDetails` (
    `Id` BIGINT NOT NULL AUTO_INCREMENT,
    `CompanyId` BIGINT NOT NULL,
    `BranchId` BIGINT NOT NULL,
    `FloorplanData` LONGTEXT NULL,
    `IsDeleted` TINYINT(1) NOT NULL,
    PRIMARY KEY (`Id`)
);

CREATE TABLE IF NOT EXISTS `SiteGroupLinks` (
    `Id` BIGINT NOT NULL AUTO_INCREMENT,
    `BranchId` BIGINT NOT NULL,
    `SiteGroupId` BIGINT NOT NULL,
    PRIMARY KEY (`Id`)
);

CREATE TABLE IF NOT EXISTS `SiteGroups` (
    `Id` BIGINT NOT NULL AUTO_INCREMENT,
    `CompanyId` BIGINT NOT NULL,
    `SettingValue` LONGTEXT NULL,
    `IsDeleted` TINYINT(1) NOT NULL,
    PRIMARY KEY (`Id`)
);

CREATE TABLE IF NOT EXISTS `SiteHealthChecks` (
    `Id` BIGINT NOT NULL AUTO_INCREMENT,
    `Type` INT NOT NULL,
    `TypeId` VARCHAR(255) NULL,
    `MetricCode` VARCHAR(255) NULL,
    `AnalyzeType` INT NOT NULL,
    `Score` DOUBLE NULL,
    `EventOccuredDateTime` DATETIME(6) NOT NULL,
    `EventEndDateTime` DATETIME(6) NULL,
    `AnalyzeDateTime` DATETIME(6) NOT NULL,
    PRIMARY KEY (`Id`)
);

CREATE TABLE IF NOT EXISTS `SiteHourlyDataView` (
    `CompanyId` BIGINT NOT NULL,
    PRIMARY KEY (`CompanyId`)
);

CREATE TABLE IF NOT EXISTS `SiteProfileDetails` (
    `Id` BIGINT NOT NULL AUTO_INCREMENT,
    `BranchId` BIGINT NOT NULL,
    PRIMARY KEY (`Id`)
);

CREATE TABLE IF NOT EXISTS `SiteTags` (
    `Id` BIGINT NOT NULL AUTO_INCREMENT,
    PRIMARY KEY (`Id`)
);

CREATE TABLE IF NOT EXISTS `SupportServicePlans` (
    `Id` BIGINT NOT NULL AUTO_INCREMENT,
    `ServerGuid` VARCHAR(255) NULL,
    `CompanyId` BIGINT NOT NULL,
    `Name` VARCHAR(255) NULL,
    `BasePlanId` BIGINT NOT NULL,
    PRIMARY KEY (`Id`)
);

CREATE TABLE IF NOT EXISTS `SystemSettings` (
    `Id` BIGINT NOT NULL AUTO_INCREMENT,
    `SettingName` VARCHAR(255) NULL,
    `SettingValue` LONGTEXT NULL,
    PRIMARY KEY (`Id`)
);

CREATE TABLE IF NOT EXISTS `ThresholdConfigurationView` (
    `CompanyId` BIGINT NOT NULL,
    `CompanyName` VARCHAR(255) NULL,
    `CompanyCode` VARCHAR(255) NULL,
    `BranchId` BIGINT NULL,
    `BranchName` VARCHAR(255) NULL,
    `BranchCode` VARCHAR(255) NULL,
    `AreaId` VARCHAR(255) NULL,
    `AreaName` VARCHAR(255) NULL,
    `WidgetId` VARCHAR(255) NULL,
    `SiteGroupId` BIGINT NULL,
    `SiteGroupName` VARCHAR(255) NULL,
    `AreaGroupId` VARCHAR(255) NULL,
    `AreaGroupName` VARCHAR(255) NULL,
    `MetricDefinitionId` BIGINT NULL,
    `MetricThresholdSettingId` BIGINT NULL,
    `Type` INT NULL,
    `MetricCode` VARCHAR(255) NULL,
    `ThresholdDefinition` LONGTEXT NULL,
    `ThresholdCount` INT NOT NULL,
    `IsDefault` TINYINT(1) NULL,
    `ThresholdValue` DOUBLE NULL,
    `CreatedDateTime` DATETIME(6) NULL,
    `UpdatedDateTime` DATETIME(6) NULL,
    PRIMARY KEY (`CompanyId`)
);

CREATE TABLE IF NOT EXISTS `ThresholdMetricRules` (
    `Id` BIGINT NOT NULL AUTO_INCREMENT,
    `MetricCode` VARCHAR(255) NULL,
    `Granularity` INT NOT NULL,
    `MonitorCondition` INT NOT NULL,
    `TargetThreshold` VARCHAR(255) NULL,
    `AlertRuleId` BIGINT NOT NULL,
    PRIMARY KEY (`Id`)
);

CREATE TABLE IF NOT EXISTS `UpdateControls` (
    `Id` BIGINT NOT NULL AUTO_INCREMENT,
    `Control` VARCHAR(255) NULL,
    `Value` LONGTEXT NULL,
    PRIMARY KEY (`Id`)
);

CREATE TABLE IF NOT EXISTS `UserBookmarkedReports` (
    `Id` BIGINT NOT NULL AUTO_INCREMENT,
    `UserId` BIGINT NOT NULL,
    `ReportId` BIGINT NOT NULL,
    PRIMARY KEY (`Id`)
);

CREATE TABLE IF NOT EXISTS `UserComments` (
    `Id` BIGINT NOT NULL AUTO_INCREMENT,
    `Type` INT NOT NULL,
    `CompanyId` BIGINT NOT NULL,
    `UserId` BIGINT NOT NULL,
    `Comment` LONGTEXT NULL,
    `CreatedUtcDateTime` DATETIME(6) NOT NULL,
    PRIMARY KEY (`Id`)
);

CREATE TABLE IF NOT EXISTS `UserCpis` (
    `Id` BIGINT NOT NULL AUTO_INCREMENT,
    `DateTime` DATETIME(6) NOT NULL,
    `UserName` VARCHAR(255) NULL,
    `PageName` VARCHAR(255) NULL,
    PRIMARY KEY (`Id`)
);

CREATE TABLE IF NOT EXISTS `UserDefinedImportFileHeaderMappings` (
    `Id` CHAR(36) NOT NULL,
    `CompanyId` BIGINT NOT NULL,
    `MappingDetails` LONGTEXT NULL,
    `RowCreatedDateTime` DATETIME(6) NOT NULL,
    PRIMARY KEY (`Id`)
);

CREATE TABLE IF NOT EXISTS `UserDevices` (
    `Id` BIGINT NOT NULL AUTO_INCREMENT,
    `EmailAddress` VARCHAR(255) NULL,
    `DeviceId` VARCHAR(255) NULL,
    `CreatedDateTime` DATETIME(6) NOT NULL,
    `UpdatedDateTime` DATETIME(6) NOT NULL,
    `MobileAppId` VARCHAR(255) NULL,
    PRIMARY KEY (`Id`)
);

CREATE TABLE IF NOT EXISTS `UserGroupLinks` (
    `Id` BIGINT NOT NULL AUTO_INCREMENT,
    `UserId` BIGINT NOT NULL,
    `ConfigurationUserGroupId` BIGINT NOT NULL,
    PRIMARY KEY (`Id`)
);

CREATE TABLE IF NOT EXISTS `UserGroupSettings` (
    `Id` BIGINT NOT NULL AUTO_INCREMENT,
    `ConfigurationUserGroupId` BIGINT NOT NULL,
    `UserActionId` INT NOT NULL,
    `CreateAccess` TINYINT(1) NOT NULL,
    `ReadAccess` TINYINT(1) NOT NULL,
    `UpdateAccess` TINYINT(1) NOT NULL,
    `DeleteAccess` TINYINT(1) NOT NULL,
    PRIMARY KEY (`Id`)
);

CREATE TABLE IF NOT EXISTS `UserGroups` (
    `Id` BIGINT NOT NULL AUTO_INCREMENT,
    `Name` VARCHAR(255) NULL,
    `CompanyId` BIGINT NOT NULL,
    `DateChanged` DATETIME(6) NOT NULL,
    `Gateway` INT NOT NULL,
    `RecipientType` INT NOT NULL,
    PRIMARY KEY (`Id`)
);

CREATE TABLE IF NOT EXISTS `UserGroupsEmails` (
    `Id` BIGINT NOT NULL AUTO_INCREMENT,
    `UserGroupId` BIGINT NOT NULL,
    `Email` VARCHAR(255) NULL,
    `RecipientType` INT NOT NULL,
    `Gateway` INT NOT NULL,
    `UserId` BIGINT NULL,
    `Granularity` INT NULL,
    `DataId` BIGINT NULL,
    PRIMARY KEY (`Id`)
);

CREATE TABLE IF NOT EXISTS `UserGroupsScheduledNotifications` (
    `UserGroupsId` BIGINT NOT NULL,
    `ScheduledNotificationsId` BIGINT NOT NULL,
    PRIMARY KEY (`UserGroupsId`, `ScheduledNotificationsId`)
);

CREATE TABLE IF NOT EXISTS `UserSiteGroupLinks` (
    `Id` BIGINT NOT NULL AUTO_INCREMENT,
    `UserId` BIGINT NOT NULL,
    `SiteGroupId` BIGINT NOT NULL,
    PRIMARY KEY (`Id`)
);

CREATE TABLE IF NOT EXISTS `Users` (
    `Id` BIGINT NOT NULL AUTO_INCREMENT,
    `UserName` VARCHAR(255) NULL,
    `Name` VARCHAR(255) NULL,
    `LastLoginTimestamp` BIGINT NOT NULL,
    `CompanyCode` VARCHAR(255) NULL,
    `UserRole` VARCHAR(255) NULL,
    `Email` VARCHAR(255) NULL,
    `Language` VARCHAR(255) NULL,
    `IsDeleted` TINYINT(1) NOT NULL,
    `DeleteDate` DATETIME(6) NULL,
    `PasswordHashed` LONGTEXT NULL,
    `Salt` LONGTEXT NULL,
    `DefaultPage` VARCHAR(255) NULL,
    `UserAccessType` INT NOT NULL,
    `LoginTryCount` INT NOT NULL,
    `NeedResetPassword` TINYINT(1) NOT NULL,
    `PendingVerification` TINYINT(1) NOT NULL,
    `IsSubscribeNewsLetters` TINYINT(1) NOT NULL,
    `PatchToKcstate` INT NOT NULL,
    `ViewV9layout` TINYINT(1) NOT NULL,
    PRIMARY KEY (`Id`)
);

CREATE TABLE IF NOT EXISTS `VcountCredentials` (
    `Id` BIGINT NOT NULL AUTO_INCREMENT,
    `CompanyCode` VARCHAR(255) NULL,
    `UserName` VARCHAR(255) NULL,
    `Password` VARCHAR(255) NULL,
    `Timezone` VARCHAR(255) NULL,
    PRIMARY KEY (`Id`)
);

CREATE TABLE IF NOT EXISTS `VerificationReports` (
    `Id` BIGINT NOT NULL AUTO_INCREMENT,
    `CameraId` BIGINT NOT NULL,
    `ReportId` BIGINT NOT NULL,
    `Serial` VARCHAR(255) NULL,
    `Filenames` LONGTEXT NULL,
    `VerifiedBy` VARCHAR(255) NULL,
    `ReportType` INT NOT NULL,
    `ReportDataType` INT NOT NULL,
    `ReportFilename` VARCHAR(255) NULL,
    `Sbstatus` INT NOT NULL,
    `Key` CHAR(36) NOT NULL,
    `AdditionalComment` LONGTEXT NULL,
    PRIMARY KEY (`Id`)
);

CREATE TABLE IF NOT EXISTS `VerificationReviewers` (
    `Id` BIGINT NOT NULL AUTO_INCREMENT,
    `ReviewerName` VARCHAR(255) NULL,
    PRIMARY KEY (`Id`)
);

CREATE TABLE IF NOT EXISTS `VerificationTuners` (
    `Id` BIGINT NOT NULL AUTO_INCREMENT,
    `TunerName` VARCHAR(255) NULL,
    PRIMARY KEY (`Id`)
);

CREATE TABLE IF NOT EXISTS `VerificationView` (
    `VrMetricCode` VARCHAR(255) NULL,
    `Auditstage` INT NOT NULL,
    `Serial` VARCHAR(255) NULL,
    `Allocationdatetime` DATETIME(6) NOT NULL,
    `Reverifydatetime` DATETIME(6) NOT NULL,
    `VerificationTuner` VARCHAR(255) NULL,
    `VerificationTunerOdooUserId` BIGINT NOT NULL,
    `ReverifyStartTimestamp` BIGINT NOT NULL,
    `ReverificationFrequency` INT NOT NULL,
    `CompanyName` VARCHAR(255) NULL,
    `DeviceAccuracyAuditStageUpdateDateTime` DATETIME(6) NULL,
    `SladateDiff` INT NULL,
    `Slagroup` VARCHAR(255) NULL
);

CREATE TABLE IF NOT EXISTS `VideoConversions` (
    `Id` BIGINT NOT NULL AUTO_INCREMENT,
    `UploadedDateTime` DATETIME(6) NOT NULL,
    `FileName` VARCHAR(255) NULL,
    `Converted` TINYINT(1) NOT NULL,
    PRIMARY KEY (`Id`)
);

CREATE TABLE IF NOT EXISTS `VideoScheduleDatas` (
    `RowId` BIGINT NOT NULL AUTO_INCREMENT,
    `VideoScheduleId` BIGINT NOT NULL,
    `FrameNumber` BIGINT NOT NULL,
    `PredictedResult` VARCHAR(255) NULL,
    `TriggerType` VARCHAR(255) NULL,
    PRIMARY KEY (`RowId`)
);

CREATE TABLE IF NOT EXISTS `VideoSchedules` (
    `RowId` BIGINT NOT NULL AUTO_INCREMENT,
    `VideoScheduleId` BIGINT NOT NULL,
    `Accuracy` DOUBLE NOT NULL,
    `CameraId` INT NOT NULL,
    `CountingType` INT NOT NULL,
    `FalseNegative` INT NOT NULL,
    `FalsePositive` INT NOT NULL,
    `TrueNegative` INT NOT NULL,
    `TruePositive` INT NOT NULL,
    `PersonTypeId` INT NOT NULL,
    PRIMARY KEY (`RowId`)
);

CREATE TABLE IF NOT EXISTS `ViewSessions` (
    `SessionKey` VARCHAR(255) NOT NULL,
    `Ip` VARCHAR(255) NULL,
    `Username` VARCHAR(255) NULL,
    `Password` VARCHAR(255) NULL,
    `Channel` INT NULL,
    `Timestamp` BIGINT NULL,
    `CentreLogin` VARCHAR(255) NULL,
    PRIMARY KEY (`SessionKey`)
);

CREATE TABLE IF NOT EXISTS `VirtualReceptionRoles` (
    `Id` BIGINT NOT NULL AUTO_INCREMENT,
    `UserId` BIGINT NOT NULL,
    `VisitationPurposeId` BIGINT NOT NULL,
    PRIMARY KEY (`Id`)
);

CREATE TABLE IF NOT EXISTS `VirtualReceptionVisitationPurposes` (
    `Id` BIGINT NOT NULL AUTO_INCREMENT,
    `BranchId` BIGINT NOT NULL,
    `VisitationPurpose` VARCHAR(255) NULL,
    `GuestCheckIn` TINYINT(1) NOT NULL,
    PRIMARY KEY (`Id`)
);

CREATE TABLE IF NOT EXISTS `VisitorCapacities` (
    `Id` BIGINT NOT NULL AUTO_INCREMENT,
    `TypeId` BIGINT NOT NULL,
    `Type` INT NOT NULL,
    `Capacity` INT NOT NULL,
    `LiveThreshold1` INT NOT NULL,
    `LiveThreshold2` INT NOT NULL,
    `CreatedTimestamp` BIGINT NOT NULL,
    `UpdatedTimestamp` BIGINT NOT NULL,
    PRIMARY KEY (`Id`)
);

CREATE TABLE IF NOT EXISTS `WidgetInstances` (
    `Id` BIGINT NOT NULL AUTO_INCREMENT,
    `TemplateId` BIGINT NOT NULL,
    `CompanyId` BIGINT NOT NULL,
    `Name` VARCHAR(255) NULL,
    `Configuration` LONGTEXT NULL,
    `WidgetType` INT NOT NULL,
    `Parameters` LONGTEXT NULL,
    PRIMARY KEY (`Id`)
);

CREATE TABLE IF NOT EXISTS `WidgetMetricSets` (
    `Id` BIGINT NOT NULL AUTO_INCREMENT,
    `FunctionName` VARCHAR(255) NULL,
    `CustomDashboardWidgetId` BIGINT NOT NULL,
    `MetricId` BIGINT NOT NULL,
    PRIMARY KEY (`Id`)
);

CREATE TABLE IF NOT EXISTS `WidgetSsiTemplates` (
    `SsiTemplateId` BIGINT NOT NULL AUTO_INCREMENT,
    `CompanyId` BIGINT NOT NULL,
    `SsiTemplateContent` LONGTEXT NULL,
    `CreatedDateTime` DATETIME(6) NOT NULL,
    `UpdateDateTime` DATETIME(6) NULL,
    `WidgetType` VARCHAR(255) NULL,
    `SsiTemplateName` VARCHAR(255) NULL,
    PRIMARY KEY (`SsiTemplateId`)
);

CREATE TABLE IF NOT EXISTS `WorkWeekConfigurations` (
    `Id` BIGINT NOT NULL AUTO_INCREMENT,
    `DayOfWeek` INT NOT NULL,
    `IsWeekday` TINYINT(1) NOT NULL,
    `CompanyId` BIGINT NOT NULL,
    PRIMARY KEY (`Id`)
);

CREATE TABLE IF NOT EXISTS `WorkspaceAttendees` (
    `Id` CHAR(36) NOT NULL,
    `UserId` BIGINT NOT NULL,
    `IsHost` TINYINT(1) NOT NULL,
    `WorkspaceUserType` INT NOT NULL,
    `IsDeleted` TINYINT(1) NOT NULL,
    `DeletedDateTime` DATETIME(6) NOT NULL,
    `BookingId` CHAR(36) NOT NULL,
    PRIMARY KEY (`Id`)
);

CREATE TABLE IF NOT EXISTS `WorkspaceGuests` (
    `Id` BIGINT NOT NULL AUTO_INCREMENT,
    `Name` VARCHAR(255) NULL,
    `Email` VARCHAR(255) NULL,
    `ServerGuid` CHAR(36) NOT NULL,
    `CompanyId` BIGINT NOT NULL,
    `CreatedBy` BIGINT NOT NULL,
    `CreatedDateTime` DATETIME(6) NOT NULL,
    `IsDeleted` TINYINT(1) NOT NULL,
    `DeletedDateTime` DATETIME(6) NOT NULL,
    PRIMARY KEY (`Id`)
);

CREATE TABLE IF NOT EXISTS `WorkspacePeriods` (
    `Id` BIGINT NOT NULL AUTO_INCREMENT,
    `WorkspaceStartDateTime` DATETIME(6) NOT NULL,
    `WorkspaceEndDateTime` DATETIME(6) NOT NULL,
    `CompanyId` BIGINT NOT NULL,
    PRIMARY KEY (`Id`)
);

-- Views
-- The branch columns of AllServerBranches under the view's names; the figures the code works out afterwards are NULL.
CREATE OR REPLACE VIEW `AllServerBranchView` AS
SELECT
    `ServerGuid`,
    `BranchId`,
    `BranchCode`,
    `CompanyId`,
    `BranchName`,
    `CompanyName`,
    `CountryAbbr`,
    `KeyCode`,
    `OperatingHour`,
    `Country`,
    `Timezone`,
    `DownloadSpeed`,
    `UploadSpeed`,
    `VideoUploadStartTime`,
    `VideoUploadEndTime`,
    `MinDwellThreshold`,
    `MaxDwellThreshold`,
    SiteGroupIds AS `SiteGroup`,
    SiteProfileKeys AS `SiteProfileIds`,
    `InOutDataAggregation`,
    `WifiDataAggregation`,
    `InOutDiscrepancy`,
    `StepChangeCount`,
    `SpaceOccupancyFoldCount`,
    `SpikeCount`,
    `LowTraffic`,
    `SiteIsVerified`,
    `SiteVerifiedDate`,
    `UpdatedDateTime`,
    `OccupancyQualityScore`,
    `CountingAggregationStatus`,
    `ServerStatus`,
    SiteFinancialEntityId AS `FeId`,
    CAST(NULL AS CHAR) AS `FeText`,
    CAST(NULL AS CHAR) AS `PendingIssue`,
    CAST(NULL AS CHAR) AS `PendingAction`,
    CAST(NULL AS CHAR) AS `NotesForCustomer`,
    CAST(NULL AS SIGNED) AS `MainEntranceCount`,
    CAST(NULL AS SIGNED) AS `EntranceCount`,
    CAST(NULL AS SIGNED) AS `QueueCount`,
    CAST(NULL AS SIGNED) AS `QueuePickupCount`,
    CAST(NULL AS SIGNED) AS `HeatmapCount`,
    CAST(NULL AS SIGNED) AS `AreaCountingCount`,
    CAST(NULL AS SIGNED) AS `SeatCount`,
    CAST(NULL AS SIGNED) AS `SpaceOccupancyCount`,
    CAST(NULL AS SIGNED) AS `WifiCountingCount`,
    `OfflineDeviceCount`,
    LowStorageDevicesCount AS `LowStorageDeviceCount`,
    LowMemoryDevicesCount AS `LowMemoryDeviceCount`,
    FrequentRebootDevicesCount AS `FrequentRebootDeviceCount`,
    HighTemperatureDevicesCount AS `HighTemperatureDeviceCount`,
    CameraIsNotDetectedDevicesCount AS `CameraIsNotDetectedDeviceCount`,
    RaspicamNotRunningDevicesCount AS `RaspicamNotRunningDeviceCount`,
    `DeviceTunedCount`,
    DeviceTotalCount AS `DeviceTotal`,
    `DeviceTunedPercentage`,
    IF(OpenSupportTicket, 1, 0) AS `OpenSupportTicket`,
    IF(OpenRmaticket, 1, 0) AS `OpenRmaticket`
FROM AllServerBranches;

-- AllServerBranchView without the text and score columns.
CREATE OR REPLACE VIEW `AllServerBranchViewIndexed` AS
SELECT
    `ServerGuid`,
    `BranchId`,
    `BranchCode`,
    `CompanyId`,
    `BranchName`,
    `CompanyName`,
    `CountryAbbr`,
    `KeyCode`,
    `OperatingHour`,
    `Country`,
    `Timezone`,
    `DownloadSpeed`,
    `UploadSpeed`,
    `VideoUploadStartTime`,
    `VideoUploadEndTime`,
    `MinDwellThreshold`,
    `MaxDwellThreshold`,
    SiteGroupIds AS `SiteGroup`,
    SiteProfileKeys AS `SiteProfileIds`,
    `InOutDataAggregation`,
    `WifiDataAggregation`,
    `InOutDiscrepancy`,
    `StepChangeCount`,
    `SpaceOccupancyFoldCount`,
    `SpikeCount`,
    `LowTraffic`,
    `SiteIsVerified`,
    `SiteVerifiedDate`,
    `UpdatedDateTime`,
    SiteFinancialEntityId AS `FeId`,
    CAST(NULL AS SIGNED) AS `MainEntranceCount`,
    CAST(NULL AS SIGNED) AS `EntranceCount`,
    CAST(NULL AS SIGNED) AS `QueueCount`,
    CAST(NULL AS SIGNED) AS `QueuePickupCount`,
    CAST(NULL AS SIGNED) AS `HeatmapCount`,
    CAST(NULL AS SIGNED) AS `AreaCountingCount`,
    CAST(NULL AS SIGNED) AS `SeatCount`,
    CAST(NULL AS SIGNED) AS `SpaceOccupancyCount`,
    CAST(NULL AS SIGNED) AS `WifiCountingCount`,
    `OfflineDeviceCount`,
    LowStorageDevicesCount AS `LowStorageDeviceCount`,
    LowMemoryDevicesCount AS `LowMemoryDeviceCount`,
    FrequentRebootDevicesCount AS `FrequentRebootDeviceCount`,
    HighTemperatureDevicesCount AS `HighTemperatureDeviceCount`,
    CameraIsNotDetectedDevicesCount AS `CameraIsNotDetectedDeviceCount`,
    RaspicamNotRunningDevicesCount AS `RaspicamNotRunningDeviceCount`,
    `DeviceTunedCount`,
    DeviceTotalCount AS `DeviceTotal`,
    `DeviceTunedPercentage`,
    IF(OpenSupportTicket, 1, 0) AS `OpenSupportTicket`,
    IF(OpenRmaticket, 1, 0) AS `OpenRmaticket`
FROM AllServerBranches;

-- Area group types with the company they belong to.
CREATE OR REPLACE VIEW `AreaGroupTypeView` AS
SELECT
    Id AS `AreaGroupTypeId`,
    `CompanyId`
FROM AreaGroupTypes;

-- Areas that group other areas (a parent in AreaGroupingConfigurations), with their branch and company.
CREATE OR REPLACE VIEW `AreaGroupView` AS
SELECT
    a.Id AS `AreaId`,
    a.BranchId AS `BranchId`,
    b.CompanyId AS `CompanyId`
FROM Ffareas a
JOIN Ffbranches b ON b.Id = a.BranchId
WHERE a.IsDeleted = 0 AND EXISTS (SELECT 1 FROM AreaGroupingConfigurations g WHERE g.ParentAreaId = a.Id);

-- The rows of DeviceTrackers.
CREATE OR REPLACE VIEW `DeviceTrackerView` AS
SELECT
    `Id`,
    `CompanySerial`,
    `Serial`
FROM DeviceTrackers;

-- Branches that are not deleted and are open now: an operating-hour row (not a day off) of the branch's local weekday
-- (Day 0 = Sunday, as .NET's DayOfWeek) holds its local time, to the minute, ends included; an end before the start
-- runs past midnight. Local time is read in the branch's Timezone, else from its Offset (hours, "tmz" prefix allowed).
CREATE OR REPLACE VIEW `OperatingSiteView` AS
SELECT
    b.Id AS `BranchId`,
    b.`BranchName`
FROM (
    SELECT Id, `BranchName`, TIME_FORMAT(LocalNow, '%H:%i') AS LocalHourMinute, DAYOFWEEK(LocalNow) - 1 AS LocalDay
    FROM (
        SELECT Id, `BranchName`, COALESCE(CONVERT_TZ(UTC_TIMESTAMP(), '+00:00', `Timezone`),
            UTC_TIMESTAMP() + INTERVAL ROUND(60 * CAST(REPLACE(TRIM(IFNULL(`Offset`, '')), 'tmz', '') AS DECIMAL(6, 2))) MINUTE) AS LocalNow
        FROM Ffbranches
        WHERE IsDeleted = 0
    ) l
) b
WHERE EXISTS (
    SELECT 1 FROM FfbranchOperatingHours h
    WHERE h.BranchId = b.Id AND h.IsDayOff = 0 AND h.Day = b.LocalDay
      AND IF(TIME_FORMAT(h.StartTime, '%H:%i') <= TIME_FORMAT(h.EndTime, '%H:%i'),
             b.LocalHourMinute BETWEEN TIME_FORMAT(h.StartTime, '%H:%i') AND TIME_FORMAT(h.EndTime, '%H:%i'),
             b.LocalHourMinute >= TIME_FORMAT(h.StartTime, '%H:%i') OR b.LocalHourMinute <= TIME_FORMAT(h.EndTime, '%H:%i'))
);

-- Report dashboard tag types with their company.
CREATE OR REPLACE VIEW `ReportDashboardTagTypeView` AS
SELECT
    `Id`,
    `CompanyId`
FROM ReportDashboardTagTypes;

-- Report dashboard tags with their company.
CREATE OR REPLACE VIEW `ReportDashboardTagView` AS
SELECT
    `Id`,
    `CompanyId`
FROM ReportDashboardTags;

-- Floor plans that are not deleted, by company and branch.
CREATE OR REPLACE VIEW `SiteFloorPlanView` AS
SELECT
    `CompanyId`,
    Id AS `FloorplanId`,
    `BranchId`
FROM SiteFloorplanDetails
WHERE IsDeleted = 0;

-- The columns of the AllServerDeviceView table.
CREATE OR REPLACE VIEW `TestAllServerDeviceView` AS
SELECT
    `Serial`,
    `CompanySerial`,
    `SpStatus`,
    `SpOdooId`,
    `SpPriority`,
    `SpDeviceSerial`,
    `ServerGuid`,
    `CompanyName`,
    `CompanyCode`,
    `BranchCode`,
    `BranchName`,
    `CameraName`,
    `ProductCode`,
    `Active`,
    `Ip`,
    `Port`,
    `ExternalIp`,
    `ExternalPort`,
    `LastHeartBeatDateTime`,
    `LatestVersion`,
    `IsVerified`,
    `Server`,
    `CompanyId`,
    `BranchId`,
    `Temperature`,
    `CounterStorageSize`,
    `CounterMemorySize`,
    `RebootCount`,
    `MainEntrance`,
    `Entrance`,
    `Queue`,
    `QueuePickup`,
    `Heatmap`,
    `AreaCounting`,
    `Seat`,
    `SpaceOccupancy`,
    `WifiCounting`,
    `CameraNotDetected`,
    `RaspicamNotRunning`,
    `MountHeight`,
    `AssigneeId`,
    `CounterParamStatus`,
    `Assignee`,
    `FloorSpaceDetection`,
    `FollowUpDateTime`,
    `HumanDetectCount`,
    `ObjectDetection`,
    `InternalNote`,
    `NotesForCustomer`,
    `Priority`,
    `IsStaticIp`,
    `AutoUpdate`,
    `CameraDegree`,
    `ReverificationApprovalDate`,
    `ReverificationCount`,
    `VerificationTry`,
    `TunedDate`,
    `WarrantyExpired`,
    `WarrantyExpirationDate`,
    `DeviceProfileIds`,
    `IsOnline`,
    `AccuracyAuditStage`,
    `CounterCameraType`,
    `CameraFirmwareVersion`,
    `PendingIssues`,
    `PendingAction`,
    `HealthCheckNotesForCustomer`,
    `PatchVersion`,
    `LastHeartBeat`,
    `IsLatestFirmwareVersion`,
    `FirstAllocationDateTime`,
    `LastAllocationDateTime`,
    `SlaaccuracyAudit`,
    `FfCameraId`,
    `AuditSpecialStatus`,
    `OpenSupportTicket`,
    `OpenRmaticket`,
    `Dns1`,
    `Dns2`,
    `Mtu`
FROM AllServerDeviceView;

-- Same as TimeZoneView.
CREATE OR REPLACE VIEW `TimeZoneFunctionView` AS
SELECT
    UTC_TIMESTAMP(6) AS `CurrentUtcTime`,
    NOW(6) AS `CurrentLocalTime`,
    CAST(NULL AS CHAR) AS `SystemTimeZoneName`,
    CAST(NULL AS CHAR) AS `DbtimeZoneName`,
    CONCAT(IF(TIMESTAMPDIFF(SECOND, UTC_TIMESTAMP(), NOW()) < 0, '-', '+'), TIME_FORMAT(SEC_TO_TIME(ABS(TIMESTAMPDIFF(SECOND, UTC_TIMESTAMP(), NOW()))), '%H:%i')) AS `CurrentUtcOffset`,
    CAST(NULL AS SIGNED) AS `IsCurrentlyDst`,
    TIMESTAMPDIFF(SECOND, UTC_TIMESTAMP(), NOW()) AS `OffsetSeconds`;

-- The server clock. A view cannot read system variables, so the zone names and the DST flag are NULL.
CREATE OR REPLACE VIEW `TimeZoneView` AS
SELECT
    UTC_TIMESTAMP(6) AS `CurrentUtcTime`,
    NOW(6) AS `CurrentLocalTime`,
    CAST(NULL AS CHAR) AS `SystemTimeZoneName`,
    CAST(NULL AS CHAR) AS `DbtimeZoneName`,
    CONCAT(IF(TIMESTAMPDIFF(SECOND, UTC_TIMESTAMP(), NOW()) < 0, '-', '+'), TIME_FORMAT(SEC_TO_TIME(ABS(TIMESTAMPDIFF(SECOND, UTC_TIMESTAMP(), NOW()))), '%H:%i')) AS `CurrentUtcOffset`,
    CAST(NULL AS SIGNED) AS `IsCurrentlyDst`,
    TIMESTAMPDIFF(SECOND, UTC_TIMESTAMP(), NOW()) AS `OffsetSeconds`;
