-- The pages granted to companies and users (PageManager), beside the RetailCamControlPanel schema.
CREATE DATABASE IF NOT EXISTS RetailCamControlPanel;
USE RetailCamControlPanel;

CREATE TABLE IF NOT EXISTS `PageAccesses` (
    `Id` BIGINT NOT NULL AUTO_INCREMENT,
    `CompanyId` BIGINT NULL,
    `UserId` BIGINT NULL,
    `PageId` VARCHAR(255) NOT NULL,
    PRIMARY KEY (`Id`)
);
