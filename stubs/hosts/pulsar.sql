-- The Pulsar topics that the Presto stand-in reads as the catalog "pulsar" (schema "public/default"), one table a
-- topic: the hourly counting data of sites and areas (the columns that the data patching counts by).
CREATE DATABASE IF NOT EXISTS pulsar;
USE pulsar;

CREATE TABLE IF NOT EXISTS `site-area-1h-counting-data` (
    `__time` DATETIME(6) NOT NULL,
    `CompanyId` BIGINT NULL,
    `BranchId` BIGINT NULL,
    `AreaId` BIGINT NULL,
    `Serial` VARCHAR(255) NULL,
    `FC01` BIGINT NULL,
    `FC02` BIGINT NULL
);
