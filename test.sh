#!/usr/bin/env bash
# Builds the solution and runs the tests on a new database sd_test (db.sh), starting Xvfb when there is no display.
set -e
cd "$(dirname "$0")"
./db.sh
/usr/lib/postgresql/15/bin/dropdb --if-exists -h 127.0.0.1 -U postgres sd_test
./db.sh sd_test
if [ -z "$DISPLAY" ]; then
  n=99
  while [ -e /tmp/.X$n-lock ]; do n=$((n + 1)); done
  Xvfb :$n -screen 0 1280x1024x24 -nolisten tcp >/dev/null 2>&1 &
  trap "kill $!" EXIT
  export DISPLAY=:$n
  for i in $(seq 100); do [ -e /tmp/.X11-unix/X$n ] && break; sleep 0.1; done
fi
dotnet test VallaVan.sln --logger "console;verbosity=normal" --blame-hang-timeout 10m "$@"
