-- The production line's side of the ERP stand-in (stubs/hosts/Odoo.cs), in the MariaDB database "odoo": manufacturing
-- orders with the product they make, the product variants, each order's bill of materials with the attributes of its
-- lines, and the stock state of each device serial.
CREATE DATABASE IF NOT EXISTS odoo;
USE odoo;

CREATE TABLE IF NOT EXISTS `ManufacturingOrders` (
    `Name` VARCHAR(255) NOT NULL,
    `ManufacturingProductCode` VARCHAR(255) NOT NULL,
    `ProductName` VARCHAR(255) NOT NULL,
    PRIMARY KEY (`Name`)
);

CREATE TABLE IF NOT EXISTS `ProductVariants` (
    `Id` BIGINT NOT NULL AUTO_INCREMENT,
    `ProductName` VARCHAR(255) NOT NULL,
    `Variant` VARCHAR(255) NULL,
    `Prefix` VARCHAR(255) NULL,
    `CharacterCount` INT NOT NULL DEFAULT 0,
    `AfterPrefixCount` INT NOT NULL DEFAULT 0,
    `ProductVariantName` VARCHAR(255) NULL,
    `ProductType` INT NULL,
    PRIMARY KEY (`Id`)
);

CREATE TABLE IF NOT EXISTS `BomLines` (
    `Id` BIGINT NOT NULL AUTO_INCREMENT,
    `ManufacturingOrderName` VARCHAR(255) NOT NULL,
    `ProductId` BIGINT NOT NULL DEFAULT 0,
    `ProductName` VARCHAR(255) NULL,
    `ComponentType` INT NOT NULL,
    `ComponentName` VARCHAR(255) NULL,
    `Variant` VARCHAR(255) NULL,
    `Quantity` FLOAT NOT NULL DEFAULT 1,
    `Prefix` VARCHAR(255) NULL,
    `IsRefurbishment` TINYINT(1) NOT NULL DEFAULT 0,
    PRIMARY KEY (`Id`)
);

CREATE TABLE IF NOT EXISTS `BomLineAttributes` (
    `Id` BIGINT NOT NULL AUTO_INCREMENT,
    `BomLineId` BIGINT NOT NULL,
    `IsProductAttribute` TINYINT(1) NOT NULL DEFAULT 0,
    `AttributeTitle` VARCHAR(255) NOT NULL,
    `Name` VARCHAR(255) NULL,
    `ProductId` BIGINT NOT NULL DEFAULT 0,
    PRIMARY KEY (`Id`)
);

CREATE TABLE IF NOT EXISTS `DeviceStock` (
    `Serial` VARCHAR(255) NOT NULL,
    `ManufacturingCode` VARCHAR(255) NULL,
    `Warehouse` VARCHAR(255) NULL,
    `PartnerId` BIGINT NOT NULL DEFAULT 0,
    `PickingNo` VARCHAR(255) NULL,
    `Event` VARCHAR(255) NULL,
    `EventTypeId` INT NOT NULL DEFAULT 0,
    `EventDateTime` DATETIME(6) NULL,
    `ReadyStock` TINYINT(1) NOT NULL DEFAULT 0,
    `DeviceIsDead` TINYINT(1) NOT NULL DEFAULT 0,
    PRIMARY KEY (`Serial`)
);
