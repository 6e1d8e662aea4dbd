-- Schema of remarkContext (MariaDB), loaded by scripts/database.sh.
CREATE DATABASE IF NOT EXISTS remark;
USE remark;

CREATE TABLE IF NOT EXISTS `DATABASECHANGELOG` (
    `ID` VARCHAR(255) NOT NULL,
    `AUTHOR` VARCHAR(255) NOT NULL,
    `FILENAME` VARCHAR(255) NOT NULL,
    `DATEEXECUTED` DATETIME NOT NULL,
    `ORDEREXECUTED` INT(11) NOT NULL,
    `EXECTYPE` VARCHAR(10) NOT NULL,
    `MD5SUM` VARCHAR(35) NULL,
    `DESCRIPTION` VARCHAR(255) NULL,
    `COMMENTS` VARCHAR(255) NULL,
    `TAG` VARCHAR(255) NULL,
    `LIQUIBASE` VARCHAR(20) NULL,
    `CONTEXTS` VARCHAR(255) NULL,
    `LABELS` VARCHAR(255) NULL,
    `DEPLOYMENT_ID` VARCHAR(10) NULL
) CHARACTER SET utf8mb3 COLLATE utf8mb3_unicode_ci;

CREATE TABLE IF NOT EXISTS `DATABASECHANGELOGLOCK` (
    `ID` INT(11) NOT NULL,
    `LOCKED` BIT(1) NOT NULL,
    `LOCKGRANTED` DATETIME NULL,
    `LOCKEDBY` VARCHAR(255) NULL,
    PRIMARY KEY (`ID`)
) CHARACTER SET utf8mb3 COLLATE utf8mb3_unicode_ci;

CREATE TABLE IF NOT EXISTS `device_remark` (
    `ID` BIGINT(20) NOT NULL AUTO_INCREMENT,
    `CompanySerial` VARCHAR(2500) NULL,
    `Remark` VARCHAR(2500) NULL,
    `RemarkType` VARCHAR(250) NULL,
    `RemarkDateTime` DATETIME NULL,
    `UserId` BIGINT(20) NULL,
    `UserType` VARCHAR(250) NULL,
    `IsInternal` INT(11) NULL,
    `CurrentAllocatedCompanyId` BIGINT(20) NULL,
    `CurrentAllocatedBranchId` BIGINT(20) NULL,
    `CurrentAllocatedServerGuid` VARCHAR(250) NULL,
    PRIMARY KEY (`ID`)
) CHARACTER SET utf8mb3 COLLATE utf8mb3_unicode_ci;

CREATE TABLE IF NOT EXISTS `device_remark_detail` (
    `Id` VARCHAR(50) NOT NULL DEFAULT (uuid()),
    `EntityRemarkId` VARCHAR(50) NULL,
    `CurrentAllocatedCompanyId` BIGINT(20) NULL,
    `CurrentAllocatedBranchId` BIGINT(20) NULL,
    `CurrentAllocatedServerGuid` VARCHAR(250) NULL,
    PRIMARY KEY (`Id`)
) CHARACTER SET utf8mb3 COLLATE utf8mb3_unicode_ci;

CREATE TABLE IF NOT EXISTS `device_remark_type` (
    `GUID` VARCHAR(50) NOT NULL DEFAULT (uuid()),
    `WorkspaceId` VARCHAR(250) NOT NULL,
    PRIMARY KEY (`GUID`)
) CHARACTER SET utf8mb3 COLLATE utf8mb3_unicode_ci;

CREATE TABLE IF NOT EXISTS `entity_remark` (
    `Id` VARCHAR(50) NOT NULL DEFAULT (uuid()),
    `EntityType` VARCHAR(250) NULL,
    `EntityTypeId` VARCHAR(250) NULL,
    `Remark` VARCHAR(2500) NULL,
    `RemarkType` VARCHAR(250) NULL,
    `RemarkDateTime` DATETIME NULL,
    `UserId` BIGINT(20) NULL,
    `UserType` VARCHAR(250) NULL,
    `IsInternal` BIT(1) NULL,
    PRIMARY KEY (`Id`)
) CHARACTER SET utf8mb3 COLLATE utf8mb3_unicode_ci;
