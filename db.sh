#!/usr/bin/env bash
# Starts PostgreSQL 15 on 127.0.0.1:5432 when none answers there, as the postgres user,
# and creates the database (sd, or the name given) from InterServer/sql/schema.sql when it does not exist yet.
set -e
cd "$(dirname "$0")"
BIN=/usr/lib/postgresql/15/bin
PGDATA=${PGDATA:-/var/lib/postgresql/sd-data}
DB=${1:-sd}
run() { if [ "$(id -u)" = 0 ]; then su postgres -s /bin/sh -c "$*"; else sh -c "$*"; fi; }

if ! $BIN/pg_isready -q -h 127.0.0.1 -p 5432; then
  if [ ! -f "$PGDATA/PG_VERSION" ]; then
    mkdir -p "$PGDATA"
    [ "$(id -u)" = 0 ] && chown postgres:postgres "$PGDATA"
    run "$BIN/initdb -D '$PGDATA' -U postgres -A trust -E UTF8 --locale=C.UTF-8 >/dev/null"
  fi
  run "$BIN/pg_ctl -D '$PGDATA' -l '$PGDATA/server.log' -w -o \"-h 127.0.0.1 -p 5432 -k /tmp\" start >/dev/null"
fi

if [ -z "$($BIN/psql -h 127.0.0.1 -U postgres -Atc "select 1 from pg_database where datname = '$DB'")" ]; then
  $BIN/createdb -h 127.0.0.1 -U postgres "$DB"
  $BIN/psql -q -v ON_ERROR_STOP=1 -h 127.0.0.1 -U postgres -d "$DB" -f InterServer/sql/schema.sql
fi
