-- Sample SystemSettings rows of the data retriever: the GraphQL server over Druid (the stand-in of stubs/hosts). A row
-- that is already there is kept.
CREATE DATABASE IF NOT EXISTS RetailCamControlPanel;
USE RetailCamControlPanel;

INSERT INTO SystemSettings (SettingName, SettingValue)
SELECT 'GraphqlServerURL', 'http://localhost:8901/graphql' FROM DUAL
WHERE NOT EXISTS (SELECT 1 FROM SystemSettings WHERE SettingName = 'GraphqlServerURL');

INSERT INTO SystemSettings (SettingName, SettingValue)
SELECT 'GraphqlServerURL_Local', 'http://localhost:8901/graphql' FROM DUAL
WHERE NOT EXISTS (SELECT 1 FROM SystemSettings WHERE SettingName = 'GraphqlServerURL_Local');

-- The Kafka server the bus facts and the imported in/out data are produced to (kept on this machine by the producer
-- stand-in, stubs/lib/KafkaProducerStandIn.cs).
INSERT INTO SystemSettings (SettingName, SettingValue)
SELECT 'KafkaServerUrl', 'localhost:9092' FROM DUAL
WHERE NOT EXISTS (SELECT 1 FROM SystemSettings WHERE SettingName = 'KafkaServerUrl');
