-- Schema of BillingContext (MariaDB dialect), loaded by scripts/database.sh.
CREATE DATABASE IF NOT EXISTS Billing;
USE Billing;

CREATE TABLE IF NOT EXISTS `UsageDetails` (
    `Id` VARCHAR(64) NOT NULL,
    `CompanySerial` VARCHAR(255) NULL,
    `StartDate` DATETIME(6) NOT NULL,
    `EndDate` DATETIME(6) NOT NULL,
    `PlanId` VARCHAR(64) NULL,
    `ChargablePrice` DOUBLE NOT NULL,
    `Currency` VARCHAR(16) NULL,
    `IsActual` VARCHAR(32) NULL,
    `BranchCode` VARCHAR(255) NULL,
    `BranchId` BIGINT NOT NULL,
    `BranchName` VARCHAR(255) NULL,
    PRIMARY KEY (`Id`)
);

CREATE TABLE IF NOT EXISTS `BillingAccounts` (
    `Id` VARCHAR(64) NOT NULL,
    `EntityType` INT NOT NULL,
    `EntityId` VARCHAR(64) NULL,
    `ServerGuid` VARCHAR(255) NULL,
    `AccountBalance` DOUBLE NOT NULL DEFAULT 0,
    `LastStatementDate` DATETIME(6) NULL,
    PRIMARY KEY (`Id`)
);

CREATE TABLE IF NOT EXISTS `Plans` (
    `Id` VARCHAR(64) NOT NULL,
    `BillingAccountId` VARCHAR(64) NULL,
    `BasePlanId` VARCHAR(64) NULL,
    PRIMARY KEY (`Id`)
);

CREATE TABLE IF NOT EXISTS `SubscriptionDetails` (
    `Id` BIGINT NOT NULL AUTO_INCREMENT,
    `BillingAccountId` VARCHAR(64) NULL,
    `PlanId` VARCHAR(64) NULL,
    `EndDate` DATETIME(6) NULL,
    PRIMARY KEY (`Id`)
);

CREATE TABLE IF NOT EXISTS `FinancialEntities` (
    `Id` BIGINT NOT NULL AUTO_INCREMENT,
    `ResellerId` BIGINT NOT NULL,
    `CompanyId` BIGINT NOT NULL,
    `ServerGuid` VARCHAR(255) NULL,
    `OdooPartnerId` BIGINT NOT NULL,
    PRIMARY KEY (`Id`)
);

CREATE TABLE IF NOT EXISTS `FinancialEntitySiteLinks` (
    `Id` BIGINT NOT NULL AUTO_INCREMENT,
    `FinancialEntityId` BIGINT NOT NULL,
    `BranchId` BIGINT NOT NULL,
    PRIMARY KEY (`Id`)
);

CREATE TABLE IF NOT EXISTS `Transactions` (
    `Id` BIGINT NOT NULL AUTO_INCREMENT,
    `BillingAccountId` VARCHAR(64) NULL,
    `TransactionType` INT NOT NULL,
    `Amount` DOUBLE NOT NULL,
    `Description` VARCHAR(1024) NULL,
    `Reference` VARCHAR(255) NULL,
    `Balance` DOUBLE NOT NULL,
    `CreatedUtcDateTime` DATETIME(6) NOT NULL,
    PRIMARY KEY (`Id`)
);

CREATE TABLE IF NOT EXISTS `BillingSummaries` (
    `Id` BIGINT NOT NULL AUTO_INCREMENT,
    `BillingAccountId` VARCHAR(64) NULL,
    `ReferenceName` VARCHAR(255) NULL,
    `StartDate` DATETIME(6) NOT NULL,
    `EndDate` DATETIME(6) NOT NULL,
    `IsActual` VARCHAR(32) NULL,
    `TotalAmount` DOUBLE NOT NULL,
    `Currency` VARCHAR(16) NULL,
    `CreatedUtcDateTime` DATETIME(6) NOT NULL,
    PRIMARY KEY (`Id`)
);

CREATE TABLE IF NOT EXISTS `Credits` (
    `Id` BIGINT NOT NULL AUTO_INCREMENT,
    `Type` INT NOT NULL,
    `EntityType` INT NOT NULL,
    `EntityTypeId` VARCHAR(255) NULL,
    `CreatedUtcDateTime` DATETIME(6) NOT NULL,
    `ConsumedUtcDateTime` DATETIME(6) NULL,
    PRIMARY KEY (`Id`)
);
