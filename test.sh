#!/usr/bin/env bash
# Builds and tests a clean checkout against MariaDB, the stand-in for the library's database server.
# Run as root: it installs and starts MariaDB and creates the user and schema named in src/ConnInfo.txt.
set -eu
cd "$(dirname "$0")"
setting() { sed -n "s/^$1=//p" src/ConnInfo.txt; }

dpkg -s mariadb-server unixodbc odbc-mariadb >/dev/null 2>&1 || { apt-get update && apt-get install -y mariadb-server unixodbc odbc-mariadb; }
service mariadb status >/dev/null 2>&1 || service mariadb start
mysql -uroot -e "CREATE DATABASE IF NOT EXISTS $(setting CATEGORY);
CREATE USER IF NOT EXISTS '$(setting USERID)'@'localhost' IDENTIFIED BY '$(setting PASSWORD)';
GRANT ALL ON $(setting CATEGORY).* TO '$(setting USERID)'@'localhost';"
dotnet test
