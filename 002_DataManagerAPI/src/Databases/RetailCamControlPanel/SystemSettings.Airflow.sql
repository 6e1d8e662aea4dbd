CREATE DATABASE IF NOT EXISTS RetailCamControlPanel;
USE RetailCamControlPanel;

-- Sample setting: Airflow's REST API (read by SystemSettingService.GetAirflowDetails) at the stand-in on this machine
-- (stubs/hosts/AirflowStandIn.cs). A row that is already there is kept.
INSERT INTO SystemSettings (SettingName, SettingValue)
SELECT 'AirflowDetails', '{"Url":"http://localhost:8901/","UserName":"airflow","Password":"airflow"}' FROM DUAL
WHERE NOT EXISTS (SELECT 1 FROM SystemSettings WHERE SettingName = 'AirflowDetails');
