-- Tables that the site verification service (CentralServer_SiteVerificationService) opens repositories on.
CREATE DATABASE IF NOT EXISTS CentralServerControl;
USE CentralServerControl;

CREATE TABLE IF NOT EXISTS `AllServerSiteDailyFootfallData` (
    `Id` BIGINT NOT NULL AUTO_INCREMENT,
    `ServerGuid` VARCHAR(255) NULL,
    `BranchId` BIGINT NOT NULL,
    `ValueDateTime` DATETIME(6) NOT NULL,
    `Pfc01` DOUBLE NOT NULL,
    `Pfc02` DOUBLE NOT NULL,
    PRIMARY KEY (`Id`)
);

CREATE TABLE IF NOT EXISTS `DevexpressDashboardReportQueries` (
    `Id` BIGINT NOT NULL AUTO_INCREMENT,
    PRIMARY KEY (`Id`)
);
