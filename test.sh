#!/usr/bin/env bash
# Builds the solution and runs the tests: starts the database (db.sh), and Xvfb when there is no display.
set -e
cd "$(dirname "$0")"
./db.sh
if [ -z "$DISPLAY" ]; then
  exec xvfb-run -a -s "-screen 0 1280x1024x24" dotnet test VallaVan.sln --logger "console;verbosity=normal" --blame-hang-timeout 10m "$@"
fi
exec dotnet test VallaVan.sln --logger "console;verbosity=normal" --blame-hang-timeout 10m "$@"
