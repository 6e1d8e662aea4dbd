-- Schema of asteriskContext (MariaDB dialect), loaded by scripts/database.sh.
CREATE DATABASE IF NOT EXISTS asterisk;
USE asterisk;

CREATE TABLE IF NOT EXISTS devices (
    id VARCHAR(20) NOT NULL DEFAULT '' PRIMARY KEY,
    tech VARCHAR(10) NOT NULL DEFAULT '',
    dial VARCHAR(255) NOT NULL DEFAULT '',
    devicetype VARCHAR(5) NOT NULL DEFAULT '',
    user VARCHAR(50) NULL,
    description VARCHAR(50) NULL,
    emergency_cid VARCHAR(100) NULL,
    hint_override VARCHAR(100) NULL
);
