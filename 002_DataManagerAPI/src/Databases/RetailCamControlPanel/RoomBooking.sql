-- Sample settings of room booking and the electronic shelf labels (loaded after RetailCamControlPanel.sql), pointing at
-- the stand-ins on this machine (stubs/hosts): Airflow's REST API (AirflowDetails, signed in as airflow/airflow),
-- the SCP upload of AirflowService (AirflowSCP, this machine), the labels' access points (EslAccessPointURL), the pixel
-- sizes of the label models (EslModelDetail), and this server's identity, which the Airflow run ids carry.
-- A row that is already there is kept.
CREATE DATABASE IF NOT EXISTS RetailCamControlPanel;
USE RetailCamControlPanel;

INSERT INTO SystemSettings (SettingName, SettingValue)
SELECT 'AirflowDetails', '{"Url":"http://localhost:8901/","UserName":"airflow","Password":"airflow"}' FROM DUAL
WHERE NOT EXISTS (SELECT 1 FROM SystemSettings WHERE SettingName = 'AirflowDetails');

INSERT INTO SystemSettings (SettingName, SettingValue)
SELECT 'AirflowDetails_Local', '{"Url":"http://localhost:8901/","UserName":"airflow","Password":"airflow"}' FROM DUAL
WHERE NOT EXISTS (SELECT 1 FROM SystemSettings WHERE SettingName = 'AirflowDetails_Local');

INSERT INTO SystemSettings (SettingName, SettingValue)
SELECT 'AirflowSCP', '{"HostName":"localhost","PortNumber":22,"UserName":"airflow","SshPrivateKeyPath":"Keys/airflow_scp","PrivateKeyPassphrase":"","RemotePath":"/tmp/airflow-dags/"}' FROM DUAL
WHERE NOT EXISTS (SELECT 1 FROM SystemSettings WHERE SettingName = 'AirflowSCP');

INSERT INTO SystemSettings (SettingName, SettingValue)
SELECT 'EslAccessPointURL', 'http://localhost:8901/esl/' FROM DUAL
WHERE NOT EXISTS (SELECT 1 FROM SystemSettings WHERE SettingName = 'EslAccessPointURL');

INSERT INTO SystemSettings (SettingName, SettingValue)
SELECT 'EslModelDetail', '{"ColorDisplay":["White","Black","Colored"],"EslModelList":[{"EslLabelName":"LN21","Dimension":{"PixelWidth":212,"PixelHeight":104}},{"EslLabelName":"LN29","Dimension":{"PixelWidth":296,"PixelHeight":128}},{"EslLabelName":"LN42","Dimension":{"PixelWidth":400,"PixelHeight":300}},{"EslLabelName":"DeskBooker","Dimension":{"PixelWidth":800,"PixelHeight":480}},{"EslLabelName":"TagFridge","Dimension":{"PixelWidth":200,"PixelHeight":200}}]}' FROM DUAL
WHERE NOT EXISTS (SELECT 1 FROM SystemSettings WHERE SettingName = 'EslModelDetail');

INSERT INTO ServerIdentifications (Guid)
SELECT '5e7a1c2d-0b9f-4c61-9d3e-8f2a6b4c1d90' FROM DUAL
WHERE NOT EXISTS (SELECT 1 FROM ServerIdentifications);
