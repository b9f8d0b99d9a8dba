#!/usr/bin/env bash
# Stand-in for the T2 data server: installs MariaDB from Debian's packages when it is missing,
# starts it and loads usersvr.sql (database usersvr). Safe to run again: the data is loaded anew.
set -e
cd "$(dirname "$0")"
if ! command -v mariadbd >/dev/null; then
    apt-get update
    DEBIAN_FRONTEND=noninteractive apt-get install -y mariadb-server
fi
if ! mariadb-admin ping >/dev/null 2>&1; then
    service mariadb start
fi
mariadb < usersvr.sql
