CREATE DATABASE IF NOT EXISTS RetailCamControlPanel;
USE RetailCamControlPanel;

-- The stored results of the metric queries (DataRetrieverService.GetData: PR01, PR02, PR04-PR07).
CREATE TABLE IF NOT EXISTS `QueryOutputs` (
    `Id` BIGINT NOT NULL AUTO_INCREMENT,
    `MetricCode` VARCHAR(255) NULL,
    `QueryId` INT NOT NULL,
    `DataSource` INT NOT NULL,
    `ValueDateTime` DATETIME(6) NOT NULL,
    `Total` BIGINT NOT NULL,
    PRIMARY KEY (`Id`)
);
