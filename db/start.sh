#!/usr/bin/env bash
# Starts MariaDB, which stands in for SQL Server, on 127.0.0.1:3307 (installing it when missing),
# recreates the NTF database and its user, and loads the schema.
set -euo pipefail
cd "$(dirname "$0")"
data="$PWD/data"
sock="$data/mariadb.sock"

if [ ! -x /usr/sbin/mariadbd ]; then
  apt-get update
  DEBIAN_FRONTEND=noninteractive apt-get install -y mariadb-server
fi

if ! mariadb-admin --socket="$sock" ping >/dev/null 2>&1; then
  [ -d "$data/mysql" ] || mariadb-install-db --datadir="$data" --user=root >/dev/null
  setsid /usr/sbin/mariadbd --datadir="$data" --socket="$sock" --bind-address=127.0.0.1 --port=3307 \
    --user=root --log-error="$data/error.log" </dev/null >/dev/null 2>&1 &
  for _ in $(seq 60); do
    mariadb-admin --socket="$sock" ping >/dev/null 2>&1 && break
    sleep 1
  done
fi

mariadb --socket="$sock" -u root <<'SQL'
DROP DATABASE IF EXISTS NTF;
CREATE DATABASE NTF;
CREATE USER IF NOT EXISTS 'ntf'@'127.0.0.1' IDENTIFIED BY 'ntf';
GRANT ALL ON NTF.* TO 'ntf'@'127.0.0.1';
SQL
mariadb --socket="$sock" -u root NTF <../src/MIROLIX.NTF.DataAccess/NTF.sql
echo "MariaDB serves NTF on 127.0.0.1:3307"
