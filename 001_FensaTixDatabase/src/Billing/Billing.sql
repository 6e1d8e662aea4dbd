-- Schema of BillingContext (MariaDB dialect), loaded by scripts/database.sh.
CREATE DATABASE IF NOT EXISTS Billing;
USE Billing;
