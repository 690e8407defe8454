#!/usr/bin/env bash
# Installs what is missing (Debian), starts MariaDB with the database and user that the MySQL
# program's config names, then builds and runs all tests.
set -e
cd "$(dirname "$0")"
packages="mono-devel libmono-sqlite4.0-cil sqlite3 mariadb-server"
dpkg -s $packages >/dev/null 2>&1 || { apt-get update && DEBIAN_FRONTEND=noninteractive apt-get install -y $packages; }
service mariadb start
mariadb -e "CREATE DATABASE IF NOT EXISTS gam; CREATE USER IF NOT EXISTS gam@'%' IDENTIFIED BY 'gam'; GRANT ALL ON \`gam%\`.* TO gam@'%';"
dotnet test agamgetversion.slnx
