-- Schema of DataManagerAPI.Databases.DataManager.DBContext (MariaDB dialect), loaded by scripts/database.sh.
CREATE DATABASE IF NOT EXISTS DataManager;
USE DataManager;

CREATE TABLE IF NOT EXISTS BranchCurrentLocalTimeInfo (
    SiteId BIGINT NOT NULL,
    `LocalTime` DATETIME(6) NOT NULL,
    PRIMARY KEY (SiteId)
);

CREATE TABLE IF NOT EXISTS BusBusTripLink (
    BusBusTripLinkId BIGINT NOT NULL,
    Serial VARCHAR(255) NULL,
    SiteId BIGINT NOT NULL,
    TripId BIGINT NOT NULL,
    BusTripStationLinkId BIGINT NOT NULL,
    PRIMARY KEY (BusBusTripLinkId)
);

CREATE TABLE IF NOT EXISTS BusData (
    BusDataId BIGINT NOT NULL AUTO_INCREMENT,
    Serial VARCHAR(255) NULL,
    SiteId BIGINT NOT NULL DEFAULT 0,
    AverageSpeed DOUBLE NOT NULL DEFAULT 0,
    Latitude DOUBLE NOT NULL DEFAULT 0,
    Longitude DOUBLE NOT NULL DEFAULT 0,
    MaximumSpeed DOUBLE NOT NULL DEFAULT 0,
    ModDateGps DATETIME(6) NULL,
    ModDateOdo DATETIME(6) NULL,
    NumberOfPassangerIn INT NOT NULL DEFAULT 0,
    NumberOfPassangerOut INT NOT NULL DEFAULT 0,
    Odometer DOUBLE NOT NULL DEFAULT 0,
    PRIMARY KEY (BusDataId)
);

CREATE TABLE IF NOT EXISTS BusLastSeen (
    BusLastSeenId BIGINT NOT NULL AUTO_INCREMENT,
    Serial VARCHAR(255) NULL,
    SiteId BIGINT NOT NULL DEFAULT 0,
    ModDateGps DATETIME(6) NOT NULL,
    ModDateOdo DATETIME(6) NOT NULL,
    InsDate DATETIME(6) NOT NULL,
    InsUser VARCHAR(255) NULL,
    Velocity DOUBLE NOT NULL DEFAULT 0,
    Odometer DOUBLE NOT NULL DEFAULT 0,
    Latitude DOUBLE NOT NULL DEFAULT 0,
    Longitude DOUBLE NOT NULL DEFAULT 0,
    PRIMARY KEY (BusLastSeenId)
);

-- The ticket sales rows (the RetailCamControlPanel entity BusTicketSalesDatas) that wait for their station counts.
CREATE TABLE IF NOT EXISTS BusTicketSalesDatas (
    Id CHAR(36) NOT NULL,
    BusTicketSalesDateId BIGINT NOT NULL,
    BusTripId CHAR(36) NOT NULL,
    BusStationId CHAR(36) NOT NULL,
    TicketSoldDateTime DATETIME(6) NOT NULL,
    IsActive TINYINT(1) NOT NULL,
    CalDate DATETIME(6) NULL,
    PRIMARY KEY (Id)
);

CREATE TABLE IF NOT EXISTS PassangerFlowData (
    PassangerFlowDataId BIGINT NOT NULL AUTO_INCREMENT,
    Count1 INT NOT NULL DEFAULT 0,
    Count2 INT NOT NULL DEFAULT 0,
    InsDate DATETIME(6) NOT NULL,
    InsUser VARCHAR(255) NULL,
    Serial VARCHAR(255) NULL,
    SiteId BIGINT NOT NULL DEFAULT 0,
    BusTripId BIGINT NOT NULL DEFAULT 0,
    BusTripStationLinkId BIGINT NOT NULL DEFAULT 0,
    PRIMARY KEY (PassangerFlowDataId)
);
