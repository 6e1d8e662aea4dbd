-- Tables of the production line (ProductionDevice's repositories) that the control panel's schema lacks.
CREATE DATABASE IF NOT EXISTS RetailCamControlPanel;
USE RetailCamControlPanel;

CREATE TABLE IF NOT EXISTS `ComponentConsumptionDetails` (
    `Id` BIGINT NOT NULL AUTO_INCREMENT,
    PRIMARY KEY (`Id`)
);

CREATE TABLE IF NOT EXISTS `ComponentList` (
    `Id` BIGINT NOT NULL AUTO_INCREMENT,
    PRIMARY KEY (`Id`)
);
