-- The Druid datasources that the program queries, as tables of the MariaDB database that the Druid SQL stand-in reads.
CREATE DATABASE IF NOT EXISTS druid;
USE druid;

CREATE TABLE IF NOT EXISTS `device-health-check-log` (
    __time DATETIME NOT NULL,
    Serial VARCHAR(64) NULL,
    HealthCheckType VARCHAR(255) NULL,
    HealthCheckInfo DOUBLE NULL,
    UploadedUTCDateTime VARCHAR(32) NULL,
    UploadedLocalDateTime VARCHAR(32) NULL
);
