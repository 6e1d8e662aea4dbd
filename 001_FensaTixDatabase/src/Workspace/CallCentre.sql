-- The call centre's follow-up calls (FensaTixCallCentre, entity FensaTix.Database.Module.IncidentModule.Call), which
-- FensaTix.Domain.Service.CallManager keeps through Workspace_FensaTixCallCentreRepository.
CREATE DATABASE IF NOT EXISTS Workspace;
USE Workspace;

CREATE TABLE IF NOT EXISTS `FensaTixCallCentre` (
    `Id` BIGINT NOT NULL AUTO_INCREMENT,
    `OpportunityId` INT NOT NULL,
    `CallType` INT NOT NULL,
    `CallStatus` INT NOT NULL,
    `UtcCallDoneDate` DATETIME(6) NULL,
    `UtcCreatedDateTime` DATETIME(6) NULL,
    `UtcUpdatedDateTime` DATETIME(6) NULL,
    `Assignee` INT NOT NULL,
    `Remark` LONGTEXT NULL,
    `IncidentId` VARCHAR(255) NULL,
    PRIMARY KEY (`Id`)
);
