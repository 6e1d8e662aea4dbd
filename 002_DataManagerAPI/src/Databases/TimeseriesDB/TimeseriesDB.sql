-- Schema of DataManagerAPI.Databases.TimeseriesDB.TimeseriesDBContext (MariaDB dialect), loaded by scripts/database.sh.
CREATE DATABASE IF NOT EXISTS TimeseriesDB;
USE TimeseriesDB;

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

CREATE TABLE IF NOT EXISTS BusTripStations (
    Id CHAR(36) NOT NULL,
    IsActive TINYINT(1) NOT NULL,
    PRIMARY KEY (Id)
);
