#!/usr/bin/env bash
# Brings up the one MariaDB server that stands in for every database of the program (127.0.0.1:3306):
# installs mariadb-server (and libgdiplus, for drawing) when missing, starts it, creates the program's user and loads every
# shipped schema (the *.sql files beside the contexts). Used by .ci/run and by the README's start command.
# With --reset, the databases of the schemas are dropped first, so that they are loaded anew.
set -euo pipefail
cd "$(dirname "$0")/.."

DB_USER="${DB_USER:-dbuser}"
DB_PASSWORD="${DB_PASSWORD:-DataManager-Sample-1}"

if ! command -v mariadbd >/dev/null 2>&1; then
    apt-get update -qq
    DEBIAN_FRONTEND=noninteractive apt-get install -y -qq mariadb-server >/dev/null
fi

# libgdiplus: System.Drawing draws the shelf label bitmaps through it on Linux.
if ! ldconfig -p | grep -q libgdiplus; then
    apt-get update -qq
    DEBIAN_FRONTEND=noninteractive apt-get install -y -qq libgdiplus >/dev/null
fi

if ! mariadb-admin ping --silent >/dev/null 2>&1; then
    mkdir -p /run/mysqld
    chown mysql:mysql /run/mysqld
    (mysqld_safe --user=mysql --bind-address=127.0.0.1 --port=3306 >/dev/null 2>&1 &)
    for _ in $(seq 1 60); do
        mariadb-admin ping --silent >/dev/null 2>&1 && break
        sleep 1
    done
fi
mariadb-admin ping --silent

mariadb -uroot <<SQL
CREATE USER IF NOT EXISTS '${DB_USER}'@'localhost' IDENTIFIED BY '${DB_PASSWORD}';
CREATE USER IF NOT EXISTS '${DB_USER}'@'127.0.0.1' IDENTIFIED BY '${DB_PASSWORD}';
GRANT ALL PRIVILEGES ON *.* TO '${DB_USER}'@'localhost';
GRANT ALL PRIVILEGES ON *.* TO '${DB_USER}'@'127.0.0.1';
FLUSH PRIVILEGES;
SQL

# The zone tables, so that CONVERT_TZ knows a branch's named time zone (OperatingSiteView).
if [ "$(mariadb -uroot -N -e 'SELECT COUNT(*) FROM mysql.time_zone_name')" = "0" ]; then
    mariadb-tzinfo-to-sql /usr/share/zoneinfo 2>/dev/null | mariadb -uroot mysql
fi

# A database's own schema (the file named after its folder, e.g. RetailCamControlPanel/RetailCamControlPanel.sql)
# loads before the other files of that folder, which add tables and rows to it.
schemas=$(find 0*/src stubs/hosts -name '*.sql' | LC_ALL=C sort | awk -F/ '{ print ($(NF-1) ".sql" == $NF ? 0 : 1) "\t" $0 }' | LC_ALL=C sort -s -k1,1 | cut -f2-)
if [ "${1:-}" = "--reset" ]; then
    # Every database is dropped before any is loaded, since one database may take its tables from several files.
    for schema in $schemas; do
        sed -n 's/^CREATE DATABASE IF NOT EXISTS \([A-Za-z0-9_]*\);.*/DROP DATABASE IF EXISTS \1;/p' "$schema" | mariadb -uroot
    done
fi
for schema in $schemas; do
    mariadb -uroot < "$schema"
done
echo "MariaDB is up on 127.0.0.1:3306 with the schemas loaded"
