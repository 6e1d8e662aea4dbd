-- What the central hosts' stand-ins (stubs/hosts/Program.cs) read, as tables of the MariaDB database "central":
-- the central portal's purchase orders of devices, and the Central Control Panel API's accuracy audit stages.
CREATE DATABASE IF NOT EXISTS central;
USE central;

CREATE TABLE IF NOT EXISTS `PurchaseOrderDevices` (
    `Serial` VARCHAR(64) NOT NULL,
    `PurchaseOrderDate` DATETIME(3) NOT NULL,
    PRIMARY KEY (`Serial`)
);

CREATE TABLE IF NOT EXISTS `AccuracyAuditStages` (
    `StageValue` INT NOT NULL,
    `StageName` VARCHAR(255) NOT NULL,
    PRIMARY KEY (`StageValue`)
);

-- Sample stages: the program's own StageName list (EnumItem/EnumList.cs). A stage that is already there is kept.
INSERT IGNORE INTO `AccuracyAuditStages` (`StageValue`, `StageName`) VALUES
    (0, 'Unassigned'),
    (1, '#1 New'),
    (2, '#2 First Line Tuning'),
    (3, '#2 Second Line Tuning'),
    (4, '#2 Ticket Raised'),
    (5, '#3 Tuned'),
    (6, '#4 Completed'),
    (7, 'Reseller To Tune'),
    (8, 'No Need To Tune');
