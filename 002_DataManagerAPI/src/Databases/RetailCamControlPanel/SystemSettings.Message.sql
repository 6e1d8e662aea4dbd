CREATE DATABASE IF NOT EXISTS RetailCamControlPanel;
USE RetailCamControlPanel;

-- Sample settings: the message gateways (Novu, Rocket.Chat) at the stand-in on this machine (stubs/hosts).
INSERT INTO SystemSettings (SettingName, SettingValue)
SELECT 'NovuUrl', 'http://localhost:8901/novu/' FROM DUAL
WHERE NOT EXISTS (SELECT 1 FROM SystemSettings WHERE SettingName = 'NovuUrl');
INSERT INTO SystemSettings (SettingName, SettingValue)
SELECT 'RocketChatUrl', 'http://localhost:8901/rocketchat/' FROM DUAL
WHERE NOT EXISTS (SELECT 1 FROM SystemSettings WHERE SettingName = 'RocketChatUrl');
