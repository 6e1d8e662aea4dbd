CREATE DATABASE IF NOT EXISTS RetailCamControlPanel;
USE RetailCamControlPanel;

CREATE TABLE IF NOT EXISTS `MessageJobs` (
    `Id` CHAR(36) NOT NULL,
    `MessageType` INT NOT NULL,
    `Request` LONGTEXT NULL,
    `Status` INT NOT NULL,
    `Response` LONGTEXT NULL,
    `ErrorMessage` LONGTEXT NULL,
    `AttemptCount` INT NOT NULL,
    `CreatedUtcDateTime` DATETIME(6) NOT NULL,
    `SentUtcDateTime` DATETIME(6) NULL,
    PRIMARY KEY (`Id`)
);
