-- The Pinot table that the Pinot puller stand-in (stubs/python/Python/pinot/pull_data.py) queries through the Pinot
-- broker stand-in (POST /query/sql), kept in the MariaDB database "druid" beside the Druid datasources. One row per
-- minute of a branch or area (Type 2 or 3, TypeId its id): FC01 in, FC02 out, GPS01/GPS02 the latitude/longitude of
-- a bus's controller.
CREATE DATABASE IF NOT EXISTS druid;
USE druid;

CREATE TABLE IF NOT EXISTS `pinot-site-counting-data` (
    ValueDateTime DATETIME NOT NULL,
    Type INT NOT NULL,
    TypeId VARCHAR(64) NOT NULL,
    ControllerSerial VARCHAR(64) NULL,
    FC01 DOUBLE NULL,
    FC02 DOUBLE NULL,
    GPS01 DOUBLE NULL,
    GPS02 DOUBLE NULL
);
