-- Tables of the global verification team (GlobalVerificationService): the device profiles and the daily in/out
-- counts of each site that the site discrepancy summaries add up.
CREATE DATABASE IF NOT EXISTS RetailCamControlPanel;
USE RetailCamControlPanel;

CREATE TABLE IF NOT EXISTS `DeviceProfiles` (
    `Id` BIGINT NOT NULL AUTO_INCREMENT,
    `ProfileKey` VARCHAR(255) NULL,
    `ProfileName` VARCHAR(255) NULL,
    `Category` INT NOT NULL,
    `VisibleIn` VARCHAR(1000) NULL,
    PRIMARY KEY (`Id`)
);

CREATE TABLE IF NOT EXISTS `SiteDiscrepancySummaries` (
    `Id` BIGINT NOT NULL AUTO_INCREMENT,
    `ServerGuid` VARCHAR(255) NULL,
    `BranchId` BIGINT NOT NULL,
    `Region` VARCHAR(255) NULL,
    `Date` DATETIME(6) NOT NULL,
    `InCount` BIGINT NOT NULL,
    `OutCount` BIGINT NOT NULL,
    PRIMARY KEY (`Id`)
);
