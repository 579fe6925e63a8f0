#!/usr/bin/env bash
# Shows the Chart control's licence check (README, "The Chart control"):
#   examples/ChartExample/run.sh
# Builds the example and runs it under Xvfb (a WinForms control needs a display): with no key on
# the machine, new Chart() throws LicenseException; the example prints it and exits with 0.
set -euo pipefail
here=$(cd "$(dirname "$0")" && pwd)
out=${DM_OUT:-$here/../../out}
dotnet build "$here/ChartExample.csproj" -nologo -v q
export MONO_IOMAP=all
exec xvfb-run -a mono "$out/bin/ChartExample/ChartExample.exe"
