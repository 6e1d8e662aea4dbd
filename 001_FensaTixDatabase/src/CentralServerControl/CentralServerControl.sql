-- Schema of CentralServerControlContext (MariaDB dialect), loaded by scripts/database.sh.
CREATE DATABASE IF NOT EXISTS CentralServerControl;
USE CentralServerControl;

CREATE TABLE IF NOT EXISTS `DeviceWifiSsidDetail` (
    `Serial` VARCHAR(255) NOT NULL,
    PRIMARY KEY (`Serial`)
);
