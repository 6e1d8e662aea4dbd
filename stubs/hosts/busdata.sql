-- The bus data API's store (stubs/hosts/BusDataApiStandIn.cs), the MariaDB database "busdata": the buses' own GPS
-- readings (BusGps), their passenger counts per trip link (BusCounting) and the stations' passenger counts
-- (StationCounting).
CREATE DATABASE IF NOT EXISTS busdata;
USE busdata;

CREATE TABLE IF NOT EXISTS BusGps (
    serial VARCHAR(64) NOT NULL,
    lat DOUBLE NOT NULL,
    `long` DOUBLE NOT NULL,
    averageSpeed DOUBLE NOT NULL DEFAULT 0,
    maxSpeed DOUBLE NOT NULL DEFAULT 0,
    odometer DOUBLE NOT NULL DEFAULT 0,
    modDate DATETIME NOT NULL
);

CREATE TABLE IF NOT EXISTS BusCounting (
    id BIGINT NOT NULL,
    serial VARCHAR(64) NOT NULL,
    counting1 INT NOT NULL DEFAULT 0,
    counting2 INT NOT NULL DEFAULT 0,
    modDate DATETIME NOT NULL
);

CREATE TABLE IF NOT EXISTS StationCounting (
    BusStationId CHAR(36) NOT NULL,
    CountDateTime DATETIME NOT NULL,
    CountIn INT NOT NULL DEFAULT 0,
    CountOut INT NOT NULL DEFAULT 0
);
