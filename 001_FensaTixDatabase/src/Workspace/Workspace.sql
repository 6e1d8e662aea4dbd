-- Schema of WorkspaceContext (MariaDB dialect), loaded by scripts/database.sh.
CREATE DATABASE IF NOT EXISTS Workspace;
USE Workspace;
