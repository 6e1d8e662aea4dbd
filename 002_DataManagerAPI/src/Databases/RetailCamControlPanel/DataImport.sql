-- The staff hours of areas that the data import brings in (FensaTix.Service.FfareaService.ImportAreaStaffHours).
CREATE DATABASE IF NOT EXISTS RetailCamControlPanel;
USE RetailCamControlPanel;

CREATE TABLE IF NOT EXISTS `AreaStaffHours` (
    `Id` BIGINT NOT NULL AUTO_INCREMENT,
    `AreaId` BIGINT NOT NULL,
    `Date` DATETIME(6) NOT NULL,
    `StaffHours` DOUBLE NOT NULL,
    PRIMARY KEY (`Id`),
    UNIQUE KEY `UX_AreaStaffHours_AreaId_Date` (`AreaId`, `Date`)
);
