-- Sample SystemSettings row of the analytics jobs: the Cube.js base address (the code appends "api/v1/load"), pointed
-- at the Cube.js stand-in on this machine (stubs/hosts). A row that is already there is kept.
CREATE DATABASE IF NOT EXISTS RetailCamControlPanel;
USE RetailCamControlPanel;

INSERT INTO SystemSettings (SettingName, SettingValue)
SELECT 'CubeJsURL', 'http://localhost:8901/' FROM DUAL
WHERE NOT EXISTS (SELECT 1 FROM SystemSettings WHERE SettingName = 'CubeJsURL');
