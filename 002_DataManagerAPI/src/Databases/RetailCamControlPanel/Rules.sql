CREATE DATABASE IF NOT EXISTS RetailCamControlPanel;
USE RetailCamControlPanel;

-- The message templates that rule actions fill from their rule (ControlPanelNotificationRuleAction).
CREATE TABLE IF NOT EXISTS `MessageTemplates` (
    `Id` BIGINT NOT NULL AUTO_INCREMENT,
    `CompanyId` BIGINT NOT NULL,
    `Name` VARCHAR(255) NULL,
    `Content` LONGTEXT NULL,
    PRIMARY KEY (`Id`)
);

-- Sample settings that the washroom rule writes into its rule chain: the configuration and message modules, here the
-- program on this machine. A row that is already there is kept.
INSERT INTO SystemSettings (SettingName, SettingValue)
SELECT 'ConfigModule', 'http://localhost:8900' FROM DUAL
WHERE NOT EXISTS (SELECT 1 FROM SystemSettings WHERE SettingName = 'ConfigModule');
INSERT INTO SystemSettings (SettingName, SettingValue)
SELECT 'MessageModule', 'http://localhost:8900' FROM DUAL
WHERE NOT EXISTS (SELECT 1 FROM SystemSettings WHERE SettingName = 'MessageModule');
