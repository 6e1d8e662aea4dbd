CREATE DATABASE IF NOT EXISTS RetailCamControlPanel;
USE RetailCamControlPanel;

-- Washroom cleaning: the tasks of each area and the metrics (threshold, current value) that trigger them.
CREATE TABLE IF NOT EXISTS `WashroomTasks` (
    `Id` BIGINT NOT NULL AUTO_INCREMENT,
    `AreaId` BIGINT NOT NULL,
    `MetricCode` VARCHAR(255) NULL,
    `TriggerType` INT NOT NULL,
    `Status` INT NOT NULL,
    `IsClosed` TINYINT(1) NOT NULL,
    `CreatedUtcDateTime` DATETIME(6) NOT NULL,
    `UpdatedUtcDateTime` DATETIME(6) NOT NULL,
    PRIMARY KEY (`Id`)
);

CREATE TABLE IF NOT EXISTS `WashroomAreaMetrics` (
    `Id` BIGINT NOT NULL AUTO_INCREMENT,
    `AreaId` BIGINT NOT NULL,
    `MetricCode` VARCHAR(255) NULL,
    `ThresholdValue` DOUBLE NOT NULL,
    `CurrentValue` DOUBLE NOT NULL,
    `LastUpdatedDateTime` DATETIME(6) NOT NULL,
    PRIMARY KEY (`Id`)
);
