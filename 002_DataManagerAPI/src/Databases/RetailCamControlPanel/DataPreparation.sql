-- The data prepared for patching jobs (v3 DataPreparation), kept until the job is patched.
CREATE DATABASE IF NOT EXISTS RetailCamControlPanel;
USE RetailCamControlPanel;

CREATE TABLE IF NOT EXISTS `DataPreparationJobs` (
    `JobId` VARCHAR(255) NOT NULL,
    `Metric` VARCHAR(255) NULL,
    `TimeGranularity` INT NULL,
    `Data` LONGTEXT NULL,
    `CreatedUtcDateTime` DATETIME(6) NOT NULL,
    `PatchedUtcDateTime` DATETIME(6) NULL,
    PRIMARY KEY (`JobId`)
);
