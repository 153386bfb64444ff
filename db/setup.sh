#!/usr/bin/env bash
# Installs MariaDB (standing in for SQL Server) if missing, starts it on localhost, and (re)creates
# the database named by the first argument (default `dbo`) from every */sql/*.sql file of the
# repository, in path order. The settings' connection strings name the database the programs use.
set -euo pipefail
cd "$(dirname "$0")/.."
DB="${1:-dbo}"
if ! command -v mariadbd >/dev/null 2>&1 && ! command -v mysqld >/dev/null 2>&1; then
  apt-get update -qq
  DEBIAN_FRONTEND=noninteractive apt-get install -y -qq mariadb-server mariadb-client >/dev/null
fi
if ! mysqladmin ping --silent 2>/dev/null; then
  mkdir -p /run/mysqld && chown mysql:mysql /run/mysqld 2>/dev/null || true
  (mysqld_safe --bind-address=127.0.0.1 >/dev/null 2>&1 &)
  for i in $(seq 1 60); do mysqladmin ping --silent 2>/dev/null && break; sleep 1; done
fi
mysql -uroot <<SQL
DROP DATABASE IF EXISTS \`$DB\`;
CREATE DATABASE \`$DB\`;
CREATE USER IF NOT EXISTS 'vbecs'@'localhost' IDENTIFIED BY 'vbecs';
CREATE USER IF NOT EXISTS 'vbecs'@'127.0.0.1' IDENTIFIED BY 'vbecs';
GRANT ALL PRIVILEGES ON \`$DB\`.* TO 'vbecs'@'localhost';
GRANT ALL PRIVILEGES ON \`$DB\`.* TO 'vbecs'@'127.0.0.1';
FLUSH PRIVILEGES;
SQL
for f in $(ls */sql/*.sql 2>/dev/null | sort); do
  mysql -uroot "$DB" < "$f"
done
echo "database $DB loaded"
