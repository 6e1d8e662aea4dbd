-- Schema of InternalDashboardContext (MariaDB dialect), loaded by scripts/database.sh.
CREATE DATABASE IF NOT EXISTS InternalDashboard;
USE InternalDashboard;

CREATE TABLE IF NOT EXISTS FreePBXs (
    ID BIGINT AUTO_INCREMENT PRIMARY KEY,
    CallId VARCHAR(255) NOT NULL,
    Sources VARCHAR(255) NULL,
    Destination VARCHAR(255) NULL,
    DestinationChannel VARCHAR(255) NULL,
    LastApp VARCHAR(255) NULL,
    Disposition VARCHAR(255) NULL,
    Duration INT NULL,
    CallerNum VARCHAR(255) NULL,
    CallerName VARCHAR(255) NULL,
    UniqueId VARCHAR(255) NULL,
    CallDate DATETIME NULL,
    callType VARCHAR(255) NULL,
    DestinationName VARCHAR(255) NULL
);

CREATE TABLE IF NOT EXISTS UpdateControls (
    ID BIGINT AUTO_INCREMENT PRIMARY KEY,
    Control VARCHAR(255) NULL,
    Value TEXT NULL
);
