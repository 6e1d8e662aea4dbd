-- The production line's rows in the central server control database (PreDeliveryService, DeviceFinalQCService,
-- DeviceHardwareTestService): one row per device each.
CREATE DATABASE IF NOT EXISTS CentralServerControl;
USE CentralServerControl;

CREATE TABLE IF NOT EXISTS `PreDeliveryDetails` (
    `CompanySerial` VARCHAR(255) NOT NULL,
    `Grade` VARCHAR(255) NULL,
    `Remark` LONGTEXT NULL,
    `CreatedDateTime` DATETIME(6) NOT NULL,
    `OdooUserId` BIGINT NOT NULL,
    `Details` LONGTEXT NULL,
    PRIMARY KEY (`CompanySerial`)
);

CREATE TABLE IF NOT EXISTS `DeviceFinalQcdetail` (
    `DeviceSerial` VARCHAR(255) NOT NULL,
    `Grade` VARCHAR(255) NULL,
    `Remark` LONGTEXT NULL,
    PRIMARY KEY (`DeviceSerial`)
);

CREATE TABLE IF NOT EXISTS `DeviceHardwareTestDetail` (
    `DeviceSerial` VARCHAR(255) NOT NULL,
    `Grade` VARCHAR(255) NULL,
    `Remark` LONGTEXT NULL,
    PRIMARY KEY (`DeviceSerial`)
);
