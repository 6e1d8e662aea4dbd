-- Schema of ResellerPortalContext (MariaDB dialect), loaded by scripts/database.sh.
CREATE DATABASE IF NOT EXISTS ResellerPortal;
USE ResellerPortal;

CREATE TABLE IF NOT EXISTS `Companies` (
    `Id` BIGINT NOT NULL AUTO_INCREMENT,
    `CompanyName` VARCHAR(255) NULL,
    `OdooPartnerId` BIGINT NULL,
    `SageReferenceId` VARCHAR(255) NULL,
    `IsDeleted` TINYINT(1) NOT NULL DEFAULT 0,
    PRIMARY KEY (`Id`)
);

CREATE TABLE IF NOT EXISTS `Users` (
    `Id` BIGINT NOT NULL AUTO_INCREMENT,
    `UserName` VARCHAR(255) NULL,
    `EmailAddress` VARCHAR(255) NULL,
    `DisplayName` VARCHAR(255) NULL,
    PRIMARY KEY (`Id`)
);
