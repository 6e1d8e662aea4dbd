-- The production line's cubes of the Cube.js stand-in (stubs/hosts/CubeJs.cs), as tables of the MariaDB database
-- "cubejs" (PreDeliveryService): the pre-delivery results and the production devices, a column per member.
CREATE DATABASE IF NOT EXISTS cubejs;
USE cubejs;

CREATE TABLE IF NOT EXISTS `pre_delivery` (
    CompanySerial VARCHAR(255) NULL,
    Grade VARCHAR(255) NULL,
    Remark VARCHAR(1000) NULL,
    CreatedDateTime DATETIME(3) NULL,
    OdooUserId BIGINT NULL,
    Details VARCHAR(1000) NULL
);

CREATE TABLE IF NOT EXISTS `product_device_entity` (
    CompanySerial VARCHAR(255) NULL,
    Serial VARCHAR(255) NULL,
    MacAddress VARCHAR(255) NULL,
    ProductCode VARCHAR(255) NULL,
    ManufacturingOrderName VARCHAR(255) NULL,
    Grade VARCHAR(255) NULL,
    Remark VARCHAR(1000) NULL
);
