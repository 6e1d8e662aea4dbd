-- Schema of CentralServerControlContext (MariaDB dialect), loaded by scripts/database.sh.
CREATE DATABASE IF NOT EXISTS CentralServerControl;
USE CentralServerControl;

CREATE TABLE IF NOT EXISTS `DeviceWifiSsidDetail` (
    `Serial` VARCHAR(255) NOT NULL,
    PRIMARY KEY (`Serial`)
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

CREATE TABLE IF NOT EXISTS `Ffservers` (
    `Id` BIGINT NOT NULL AUTO_INCREMENT,
    `ServerGuid` VARCHAR(255) NULL,
    `ServerName` VARCHAR(255) NULL,
    `ServerAddress` VARCHAR(255) NULL,
    PRIMARY KEY (`Id`)
);
