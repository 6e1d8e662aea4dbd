-- The Druid pieces that Plywood (PlywoodService) reads besides the counting datasources: Druid's lookups (a lookup
-- maps a key to a name, e.g. 'branch_name', 'area_name'), read by the Plywood stand-in's "lookup" and by the Druid SQL
-- function LOOKUP(key, lookupName) defined here, and the datasource of the operating-hour reset checkpoints
-- (`site-area-reset-data`) that GetPlywoodResponse seeds its running sums from.
CREATE DATABASE IF NOT EXISTS druid;
USE druid;

CREATE TABLE IF NOT EXISTS `lookups` (
    LookupName VARCHAR(64) NOT NULL,
    LookupKey VARCHAR(64) NOT NULL,
    LookupValue VARCHAR(255) NULL,
    PRIMARY KEY (LookupName, LookupKey)
);

CREATE TABLE IF NOT EXISTS `site-area-reset-data` (
    __time DATETIME NOT NULL,
    CompanyId VARCHAR(32) NULL,
    BranchId VARCHAR(32) NOT NULL,
    AreaId VARCHAR(32) NOT NULL,
    DataType VARCHAR(32) NOT NULL,
    IsOperating BOOLEAN NULL,
    OperateDate VARCHAR(10) NULL,
    PeopleTypeId VARCHAR(16) NULL,
    `Value` DOUBLE NULL
);

CREATE FUNCTION IF NOT EXISTS LOOKUP(keyText VARCHAR(64), tableName VARCHAR(64)) RETURNS VARCHAR(255) READS SQL DATA
    RETURN (SELECT LookupValue FROM `lookups` WHERE LookupName = tableName AND LookupKey = keyText);
