-- The configuration jobs requested for devices (DeviceConfigurationService), beside the RetailCamControlPanel schema.
CREATE DATABASE IF NOT EXISTS RetailCamControlPanel;
USE RetailCamControlPanel;

CREATE TABLE IF NOT EXISTS `DeviceConfigurationJobRequests` (
    `Id` CHAR(36) NOT NULL,
    `DeviceSerial` VARCHAR(255) NULL,
    `ConfigKey` VARCHAR(255) NULL,
    `ConfigValue` TEXT NULL,
    `Status` INT NOT NULL,
    `RequestedByUserId` BIGINT NOT NULL,
    `CreatedUtcDateTime` DATETIME(6) NOT NULL,
    PRIMARY KEY (`Id`)
);
