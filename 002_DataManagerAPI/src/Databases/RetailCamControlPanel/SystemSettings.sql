-- Sample SystemSettings rows (loaded after RetailCamControlPanel.sql): the outside hosts that the program reads from this
-- table, pointed at the stand-ins on this machine (stubs/hosts). A row that is already there is kept.
USE RetailCamControlPanel;

INSERT INTO SystemSettings (SettingName, SettingValue)
SELECT 'DruidServerURL', 'http://localhost:8901/' FROM DUAL
WHERE NOT EXISTS (SELECT 1 FROM SystemSettings WHERE SettingName = 'DruidServerURL');

INSERT INTO SystemSettings (SettingName, SettingValue)
SELECT 'PulsarServerAddress', '{"BackendServerChannel":{"PulsarInterface":{"NeedSecure":false,"HostAddress":"localhost","Port":6650}}}' FROM DUAL
WHERE NOT EXISTS (SELECT 1 FROM SystemSettings WHERE SettingName = 'PulsarServerAddress');
