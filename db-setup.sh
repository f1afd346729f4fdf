#!/usr/bin/env bash
# Připraví PostgreSQL pro Telvovio od nuly (idempotentně): instalace, cluster, role, databáze, schéma.
set -euo pipefail
cd "$(dirname "$0")"
if ! command -v pg_ctlcluster >/dev/null; then
  apt-get update && DEBIAN_FRONTEND=noninteractive apt-get install -y postgresql
fi
version=$(ls /usr/lib/postgresql | sort -n | tail -1)
pg_lsclusters -h | grep -q "^$version main" || pg_createcluster "$version" main
pg_ctlcluster "$version" main start >/dev/null 2>&1 || true
until pg_isready -q -h localhost; do sleep 1; done
sql() { runuser -u postgres -- psql -qtA -v ON_ERROR_STOP=1 -c "$1"; }
[ "$(sql "SELECT 1 FROM pg_roles WHERE rolname = 'telvovio'")" = 1 ] || sql "CREATE ROLE telvovio LOGIN PASSWORD 'telvovio'"
[ "$(sql "SELECT 1 FROM pg_database WHERE datname = 'telvovio'")" = 1 ] || sql "CREATE DATABASE telvovio OWNER telvovio"
PGPASSWORD=telvovio PGOPTIONS=--client-min-messages=warning psql -q -h localhost -U telvovio -d telvovio -v ON_ERROR_STOP=1 \
  -f src/Libraries/General/Telvovio.Int/Assemblies/AppLogic/Schema.sql
