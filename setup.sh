#!/bin/bash
# Makes this machine ready: installs Mono if missing, starts PostgreSQL, creates the database,
# loads the schema afresh and builds everything.
set -e
cd "$(dirname "$0")"

if ! command -v mono >/dev/null || [ ! -e /usr/lib/mono/4.5/System.Web.ApplicationServices.dll ]; then
    apt-get update
    DEBIAN_FRONTEND=noninteractive apt-get install -y mono-devel libmono-system-web4.0-cil libmono-system-web-applicationservices4.0-cil
fi

pg_ctlcluster 15 main start 2>/dev/null || pg_ctlcluster 15 main status >/dev/null
cd /tmp
su postgres -c "psql -tAc \"SELECT 1 FROM pg_roles WHERE rolname='salary'\"" | grep -q 1 ||
    su postgres -c "psql -c \"CREATE ROLE salary LOGIN PASSWORD 'salary'\""
su postgres -c "psql -tAc \"SELECT 1 FROM pg_database WHERE datname='salary'\"" | grep -q 1 ||
    su postgres -c "psql -c \"CREATE DATABASE salary OWNER salary\""
cd - >/dev/null
PGPASSWORD=salary psql -q -h localhost -U salary -d salary -v ON_ERROR_STOP=1 -f db/schema.sql

dotnet build Security.slnx
