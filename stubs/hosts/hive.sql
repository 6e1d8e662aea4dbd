-- The Presto catalog "hive" (schema "default") that the Presto stand-in (PrestoHost.cs) runs statements on: the views
-- the site verification services read, each kept as a table of the same name.
CREATE DATABASE IF NOT EXISTS hive;
USE hive;

-- The verification (vr30: from VerifyStart, vr31: later stages) and tuning (vr32: from TuningStart or VerifyStart,
-- vr33: other stages) limits: one row.
CREATE TABLE IF NOT EXISTS `vr_verification_sla_view` (
    `vr30` BIGINT NOT NULL,
    `vr31` BIGINT NOT NULL,
    `vr32` BIGINT NOT NULL,
    `vr33` BIGINT NOT NULL
);

-- The last 14 days of each site's in (pfc01) and out (pfc02) counts; the day is text ('yyyy-MM-dd HH:mm:ss'), as the
-- Presto client (PrestoClient 0.351) reads no date or timestamp column.
CREATE TABLE IF NOT EXISTS `allserversitedailyfootfalldata_last14d_view` (
    `serverguid` VARCHAR(255) NULL,
    `branchid` BIGINT NOT NULL,
    `valuedatetime` VARCHAR(32) NOT NULL,
    `pfc01` DOUBLE NOT NULL,
    `pfc02` DOUBLE NOT NULL
);

-- The address of each site's accuracy report.
CREATE TABLE IF NOT EXISTS `site_accuracy_report_url_view` (
    `serverguid` VARCHAR(255) NULL,
    `branchid` BIGINT NOT NULL,
    `url` VARCHAR(2000) NULL
);
