-- The planner's tables: staff, their shift preferences, wages and site links, and the actual, modified and suggested
-- schedules (StaffSchedules.ScheduleType 1, 2, 3).
CREATE DATABASE IF NOT EXISTS RetailCamControlPanel;
USE RetailCamControlPanel;

CREATE TABLE IF NOT EXISTS `Staffs` (
    `Id` BIGINT NOT NULL AUTO_INCREMENT,
    `CompanyId` BIGINT NOT NULL,
    `FirstName` VARCHAR(255) NULL,
    `LastName` VARCHAR(255) NULL,
    `EmployeeId` VARCHAR(255) NULL,
    PRIMARY KEY (`Id`)
);

CREATE TABLE IF NOT EXISTS `ShiftPreferences` (
    `Id` BIGINT NOT NULL AUTO_INCREMENT,
    `CompanyId` BIGINT NOT NULL,
    `GranularityType` INT NOT NULL,
    `GranularityId` VARCHAR(255) NULL,
    `StartTime` DATETIME(6) NULL,
    `EndTime` DATETIME(6) NULL,
    `ShiftID` VARCHAR(255) NULL,
    PRIMARY KEY (`Id`)
);

CREATE TABLE IF NOT EXISTS `ShiftWages` (
    `Id` BIGINT NOT NULL AUTO_INCREMENT,
    `CompanyId` BIGINT NOT NULL,
    `GranularityType` INT NOT NULL,
    `GranularityID` VARCHAR(255) NULL,
    `SolutionId` INT NOT NULL,
    `Wage` DOUBLE NOT NULL,
    `WageType` INT NOT NULL,
    `ShiftID` VARCHAR(255) NULL,
    PRIMARY KEY (`Id`)
);

CREATE TABLE IF NOT EXISTS `StaffRelationLinks` (
    `Id` BIGINT NOT NULL AUTO_INCREMENT,
    `CompanyId` BIGINT NOT NULL,
    `GranularityType` INT NOT NULL,
    `GranularityID` VARCHAR(255) NULL,
    `StaffEmployeeId` VARCHAR(255) NULL,
    PRIMARY KEY (`Id`)
);

CREATE TABLE IF NOT EXISTS `StaffSchedules` (
    `Id` BIGINT NOT NULL AUTO_INCREMENT,
    `ScheduleType` INT NOT NULL,
    `CompanyId` BIGINT NOT NULL,
    `SiteId` BIGINT NOT NULL,
    `StaffId` BIGINT NOT NULL,
    `StartTime` DATETIME(6) NOT NULL,
    `EndTime` DATETIME(6) NOT NULL,
    `BreakStartTime` DATETIME(6) NULL,
    `BreakEndTime` DATETIME(6) NULL,
    `Wage` DOUBLE NOT NULL,
    PRIMARY KEY (`Id`)
);
