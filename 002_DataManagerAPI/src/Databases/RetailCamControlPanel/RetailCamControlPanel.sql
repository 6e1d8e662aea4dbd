-- Schema of RetailCamControlPanelContext (MariaDB dialect), loaded by scripts/database.sh.
CREATE DATABASE IF NOT EXISTS RetailCamControlPanel;
USE RetailCamControlPanel;

CREATE TABLE IF NOT EXISTS SystemSettings (
    Id BIGINT AUTO_INCREMENT PRIMARY KEY,
    SettingName VARCHAR(255) NULL,
    SettingValue TEXT NULL
);
