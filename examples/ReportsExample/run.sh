#!/usr/bin/env bash
# Runs every report operation against the running collection service (README, "The collection service"):
#   examples/ReportsExample/run.sh
# Builds the example, loads farm-data.sql into the service's repository (database DM_DB, default
# DiagnosticManager, on DM_DBHOST, default localhost) and prints each report's data sources and both
# parameter lists, the page status rows, a report's XML round trip and the CSV exports (files in
# ${TMPDIR:-/tmp}). DM_PORT names the service's port when its DefaultTcpPort setting is not 5292.
set -euo pipefail
here=$(cd "$(dirname "$0")" && pwd)
out=${DM_OUT:-$here/../../out}
dotnet build "$here/ReportsExample.csproj" -nologo -v q
exec mono "$out/bin/ReportsExample/ReportsExample.exe" --load "$here/farm-data.sql" --db "${DM_DB:-DiagnosticManager}" \
    --dbhost "${DM_DBHOST:-localhost}" --port "${DM_PORT:-5292}" --out "${TMPDIR:-/tmp}"
