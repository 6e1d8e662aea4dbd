-- What the ERP stand-in (stubs/hosts/Odoo.cs) reads, as tables of the MariaDB database "odoo": the workers of each
-- job role (job 2 of department 2 are the verification team's tuners), each with a daily target.
CREATE DATABASE IF NOT EXISTS odoo;
USE odoo;

CREATE TABLE IF NOT EXISTS `JobRoleEmployees` (
    `OdooUserId` BIGINT NOT NULL,
    `Name` VARCHAR(255) NOT NULL,
    `JobId` INT NOT NULL,
    `DepartmentId` INT NOT NULL,
    `IsManager` TINYINT(1) NOT NULL DEFAULT 0,
    `Active` TINYINT(1) NOT NULL DEFAULT 1,
    `Target` INT NOT NULL DEFAULT 0,
    PRIMARY KEY (`OdooUserId`)
);
