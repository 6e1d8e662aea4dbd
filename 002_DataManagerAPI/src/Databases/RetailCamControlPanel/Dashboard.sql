-- Dashboard templates and the instances made from them (v3 Dashboard).
CREATE DATABASE IF NOT EXISTS RetailCamControlPanel;
USE RetailCamControlPanel;

CREATE TABLE IF NOT EXISTS `Dashboards` (
    `Id` BIGINT NOT NULL AUTO_INCREMENT,
    `IsTemplate` TINYINT(1) NOT NULL,
    `ServerGuid` VARCHAR(64) NULL,
    `CompanyId` BIGINT NOT NULL,
    `TemplateId` BIGINT NOT NULL,
    `FolderId` BIGINT NOT NULL,
    `Name` VARCHAR(255) NULL,
    `Content` LONGTEXT NULL,
    `Parameters` LONGTEXT NULL,
    `DashboardGuid` VARCHAR(64) NULL,
    `IsPublish` TINYINT(1) NOT NULL,
    `CreatedUtcDateTime` DATETIME(6) NOT NULL,
    `UpdatedUtcDateTime` DATETIME(6) NULL,
    PRIMARY KEY (`Id`)
);
