-- Tables of the site verification steps (CentralServer_SiteVerificationService, CentralServer_VerificationSite).
CREATE DATABASE IF NOT EXISTS Workspace;
USE Workspace;

CREATE TABLE IF NOT EXISTS `SiteVerificationDetails` (
    `Id` BIGINT NOT NULL AUTO_INCREMENT,
    `ServerGuid` VARCHAR(255) NULL,
    `BranchId` BIGINT NOT NULL,
    `SiteLastTunedDateTime` DATETIME(6) NULL,
    `IsReadyForSiteQc` TINYINT(1) NOT NULL DEFAULT 0,
    `IsSiteQcDone` TINYINT(1) NOT NULL DEFAULT 0,
    `SiteLastCertifiedDateTime` DATETIME(6) NOT NULL,
    `CertifiedBy` BIGINT NULL,
    `SiteInOutAccuracy` DOUBLE NOT NULL DEFAULT 0,
    `SiteInOutDiscrepancy` DOUBLE NOT NULL DEFAULT 0,
    PRIMARY KEY (`Id`)
);

CREATE TABLE IF NOT EXISTS `SiteVerificationVideoLink` (
    `Id` BIGINT NOT NULL AUTO_INCREMENT,
    `ServerGuid` VARCHAR(255) NULL,
    `BranchId` BIGINT NOT NULL,
    `VideoId` BIGINT NOT NULL,
    PRIMARY KEY (`Id`)
);

CREATE TABLE IF NOT EXISTS `SiteReport` (
    `Id` BIGINT NOT NULL AUTO_INCREMENT,
    `ServerGuid` VARCHAR(255) NULL,
    `BranchId` BIGINT NOT NULL,
    `ReportType` INT NOT NULL,
    `ReportGuid` VARCHAR(36) NULL,
    `Metadata` TEXT NULL,
    PRIMARY KEY (`Id`)
);
