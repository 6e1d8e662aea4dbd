-- Schema of ResellerPortalContext (MariaDB dialect), loaded by scripts/database.sh.
CREATE DATABASE IF NOT EXISTS ResellerPortal;
USE ResellerPortal;
