#!/usr/bin/env bash
# Runs the data layer tests against a throwaway PostgreSQL on 127.0.0.1, the database behind the
# SQL Server stand-in (stubs/SqlClient). Installs PostgreSQL when it is missing.
set -eu
cd "$(dirname "$0")/.."

pgbin() { ls -d /usr/lib/postgresql/*/bin 2>/dev/null | sort -V | tail -n 1; }
if [ ! -x "$(pgbin)/initdb" ]; then
    apt-get update -q
    DEBIAN_FRONTEND=noninteractive apt-get install -y -q postgresql
fi
bin=$(pgbin)

dir=$(mktemp -d)
chown postgres "$dir"
port=55432
su postgres -c "'$bin/initdb' -D '$dir/data' -A trust -U postgres -E UTF8" >/dev/null
su postgres -c "'$bin/pg_ctl' -D '$dir/data' -o \"-h 127.0.0.1 -p $port -k '$dir'\" -l '$dir/log' -w start" >/dev/null
trap "su postgres -c \"'$bin/pg_ctl' -D '$dir/data' -m fast -w stop\" >/dev/null; rm -rf '$dir'" EXIT

"$bin/psql" -h 127.0.0.1 -p $port -U postgres -q -v ON_ERROR_STOP=1 -f stubs/SqlClient/schema.sql
export DPTERMINAL_POSTGRES="Host=127.0.0.1;Port=$port;Username=postgres;Database=postgres"
dotnet test tests/DPTerminal.Tests
