-- The device module features the Central Control Panel API stand-in answers
-- POST /api/Action/CheckDeviceFeatureCompatibility from: which feature of a device's modules is compatible.
CREATE DATABASE IF NOT EXISTS central;
USE central;

CREATE TABLE IF NOT EXISTS DeviceModuleFeatures (
    Serial VARCHAR(64) NOT NULL,
    FeatureName VARCHAR(128) NOT NULL,
    IsCompatible TINYINT(1) NOT NULL,
    PRIMARY KEY (Serial, FeatureName)
);
