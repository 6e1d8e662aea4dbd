-- Sample SystemSettings rows (loaded after RetailCamControlPanel.sql) that the app deployment reads
-- (App_SalesTracker.OnAppCreated, AppDeploymentManager.CreateApp): the GitLab API v4 and Argo CD addresses, pointed at
-- their stand-ins on this machine (stubs/hosts/GitLabStandIn.cs, ArgoCdStandIn.cs), and the deployment project with its
-- access token (the GitLab stand-in's token), and the Argo CD sign-in. A row that is already there is kept.
CREATE DATABASE IF NOT EXISTS RetailCamControlPanel;
USE RetailCamControlPanel;

INSERT INTO SystemSettings (SettingName, SettingValue)
SELECT 'GitLabApiBaseUrl', 'http://localhost:8901/gitlab' FROM DUAL
WHERE NOT EXISTS (SELECT 1 FROM SystemSettings WHERE SettingName = 'GitLabApiBaseUrl');

INSERT INTO SystemSettings (SettingName, SettingValue)
SELECT 'CspGitlabProjectId', '1' FROM DUAL
WHERE NOT EXISTS (SELECT 1 FROM SystemSettings WHERE SettingName = 'CspGitlabProjectId');

INSERT INTO SystemSettings (SettingName, SettingValue)
SELECT 'CspGitlabProjectToken', 'sample-gitlab-token-of-this-machine-only' FROM DUAL
WHERE NOT EXISTS (SELECT 1 FROM SystemSettings WHERE SettingName = 'CspGitlabProjectToken');

INSERT INTO SystemSettings (SettingName, SettingValue)
SELECT 'ArgoCDUrl', 'http://localhost:8901/argocd' FROM DUAL
WHERE NOT EXISTS (SELECT 1 FROM SystemSettings WHERE SettingName = 'ArgoCDUrl');

INSERT INTO SystemSettings (SettingName, SettingValue)
SELECT 'ArgoCDUsername', 'admin' FROM DUAL
WHERE NOT EXISTS (SELECT 1 FROM SystemSettings WHERE SettingName = 'ArgoCDUsername');

INSERT INTO SystemSettings (SettingName, SettingValue)
SELECT 'ArgoCDPassword', '<ARGOCD_PASSWORD>' FROM DUAL
WHERE NOT EXISTS (SELECT 1 FROM SystemSettings WHERE SettingName = 'ArgoCDPassword');
