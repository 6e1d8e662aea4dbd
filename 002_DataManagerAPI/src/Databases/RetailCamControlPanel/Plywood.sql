-- Sample SystemSettings rows of Plywood (the Turnilo query server; its stand-in is stubs/hosts/PlywoodStandIn.cs on
-- this machine): PlywoodService posts to TurniloServerUrl + "/plywood". A row that is already there is kept.
CREATE DATABASE IF NOT EXISTS RetailCamControlPanel;
USE RetailCamControlPanel;

INSERT INTO SystemSettings (SettingName, SettingValue)
SELECT 'TurniloServerUrl', 'http://localhost:8901' FROM DUAL
WHERE NOT EXISTS (SELECT 1 FROM SystemSettings WHERE SettingName = 'TurniloServerUrl');

INSERT INTO SystemSettings (SettingName, SettingValue)
SELECT 'TurniloServerUrl_Local', 'http://localhost:8901' FROM DUAL
WHERE NOT EXISTS (SELECT 1 FROM SystemSettings WHERE SettingName = 'TurniloServerUrl_Local');
