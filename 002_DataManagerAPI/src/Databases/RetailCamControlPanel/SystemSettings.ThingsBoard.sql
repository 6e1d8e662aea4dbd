-- Sample SystemSettings row (loaded after RetailCamControlPanel.sql): the IoT platform (ThingsBoard) address that TBService
-- reads, pointed at its stand-in on this machine (stubs/hosts/ThingsBoardHost.cs). A row that is already there is kept.
USE RetailCamControlPanel;

INSERT INTO SystemSettings (SettingName, SettingValue)
SELECT 'ThingsBoard', 'http://localhost:8901/thingsboard/' FROM DUAL
WHERE NOT EXISTS (SELECT 1 FROM SystemSettings WHERE SettingName = 'ThingsBoard');
