-- Schema of DorisContext (MariaDB dialect), loaded by scripts/database.sh.
CREATE DATABASE IF NOT EXISTS Doris;
USE Doris;

CREATE TABLE IF NOT EXISTS `DeviceHourlyAutoCountData` (
    `areaid` BIGINT NOT NULL,
    `branchid` BIGINT NOT NULL,
    `companyid` BIGINT NOT NULL,
    `serial` VARCHAR(255) NOT NULL,
    `currentlocaltime` DATETIME(6) NOT NULL,
    `heartbeatcount` INT NOT NULL,
    PRIMARY KEY (`areaid`, `branchid`, `companyid`, `serial`, `currentlocaltime`, `heartbeatcount`)
);
