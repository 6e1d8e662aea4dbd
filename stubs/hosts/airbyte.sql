-- The Airbyte stand-in's store (stubs/hosts/AirbyteHost.cs): sync jobs and connections that its config API reads.
CREATE DATABASE IF NOT EXISTS airbyte;
USE airbyte;

CREATE TABLE IF NOT EXISTS Jobs (
    Id BIGINT NOT NULL,
    ConfigType VARCHAR(64) NOT NULL,
    ConfigId VARCHAR(64) NOT NULL,
    CreatedAt BIGINT NOT NULL,
    UpdatedAt BIGINT NOT NULL,
    Status VARCHAR(32) NOT NULL,
    PRIMARY KEY (Id)
);

CREATE TABLE IF NOT EXISTS Connections (
    ConnectionId VARCHAR(64) NOT NULL,
    Name VARCHAR(255) NOT NULL,
    SourceId VARCHAR(64) NOT NULL,
    DestinationId VARCHAR(64) NOT NULL,
    Status VARCHAR(32) NOT NULL,
    ScheduleType VARCHAR(32) NULL,
    NamespaceDefinition VARCHAR(32) NULL,
    Prefix VARCHAR(255) NULL,
    SyncCatalog LONGTEXT NULL,
    PRIMARY KEY (ConnectionId)
);
