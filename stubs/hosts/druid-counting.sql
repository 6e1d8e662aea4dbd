-- The Druid datasources of the counting tally (DataTallyService) and of the bus counting pipeline (DataRetrieverService
-- DataRetrieverMain and GetFactData), as tables of the MariaDB database "druid" that the Druid SQL stand-in reads, and
-- the two Druid SQL functions those queries use: TIME_PARSE (an ISO text as a time) and DATE_TRUNC (a time cut to the
-- unit: 'minute', 'hour', 'day', 'month' or 'year').
CREATE DATABASE IF NOT EXISTS druid;
USE druid;

CREATE TABLE IF NOT EXISTS `site-area-1d-counting-data` (
    __time DATETIME NOT NULL,
    CompanyId BIGINT NULL,
    BranchId BIGINT NOT NULL,
    AreaId BIGINT NOT NULL,
    IsOperating BOOLEAN NOT NULL,
    FC01 INT NULL,
    FC02 INT NULL
);

CREATE TABLE IF NOT EXISTS `site-area-1h-counting-data` (
    __time DATETIME NOT NULL,
    CompanyId BIGINT NULL,
    BranchId BIGINT NOT NULL,
    AreaId BIGINT NOT NULL,
    IsOperating BOOLEAN NOT NULL,
    FC01 INT NULL,
    FC02 INT NULL
);

CREATE TABLE IF NOT EXISTS `site-area-1m-data` (
    __time DATETIME NOT NULL,
    CompanyId VARCHAR(32) NULL,
    BranchId VARCHAR(32) NOT NULL,
    AreaId VARCHAR(32) NOT NULL,
    IsOperating BOOLEAN NOT NULL,
    OperateDate VARCHAR(10) NULL,
    FC01_1 BIGINT NULL,
    FC02_1 BIGINT NULL,
    SO01_1 BIGINT NULL,
    FC05 BIGINT NULL
);

CREATE TABLE IF NOT EXISTS `pinot-busgpsprocesseddatanew` (
    CameraSerial VARCHAR(64) NOT NULL,
    NearestStationId VARCHAR(64) NULL,
    LocalDateTime VARCHAR(32) NOT NULL,
    NearestStationDist DOUBLE NULL
);

CREATE FUNCTION IF NOT EXISTS TIME_PARSE(value VARCHAR(64)) RETURNS DATETIME DETERMINISTIC
    RETURN CAST(REPLACE(REPLACE(value, 'T', ' '), 'Z', '') AS DATETIME);

CREATE FUNCTION IF NOT EXISTS DATE_TRUNC(unit VARCHAR(16), value DATETIME) RETURNS DATETIME DETERMINISTIC
    RETURN CASE LOWER(unit)
        WHEN 'year' THEN MAKEDATE(YEAR(value), 1)
        WHEN 'month' THEN CAST(DATE_FORMAT(value, '%Y-%m-01') AS DATETIME)
        WHEN 'day' THEN CAST(DATE(value) AS DATETIME)
        WHEN 'hour' THEN CAST(DATE_FORMAT(value, '%Y-%m-%d %H:00:00') AS DATETIME)
        WHEN 'minute' THEN CAST(DATE_FORMAT(value, '%Y-%m-%d %H:%i:00') AS DATETIME)
        ELSE value END;
