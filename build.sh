#!/usr/bin/env bash
# ./build.sh        builds every project into out/bin/<project>/
# ./build.sh db     starts the local PostgreSQL that stands in for the repository's SQL Server
# ./build.sh test   builds, starts the repository and the PDF printer, runs every test project under Mono (Xvfb)
set -euo pipefail
cd "$(dirname "$0")"
export MONO_IOMAP=all

start_db() {
    if ! pg_isready -q -h localhost; then
        service postgresql start >/dev/null
        for _ in $(seq 30); do pg_isready -q -h localhost && break; sleep 1; done
    fi
    # The service connects over TCP as the current user: that role exists and loopback trusts it.
    local hba
    hba=$(su postgres -c "psql -tAc 'SHOW hba_file'")
    if ! grep -q "^host all $(id -un) 127.0.0.1/32 trust" "$hba"; then
        sed -i "1i host all $(id -un) 127.0.0.1/32 trust\nhost all $(id -un) ::1/128 trust" "$hba"
        su postgres -c "psql -qc 'SELECT pg_reload_conf()'" >/dev/null
    fi
    su postgres -c "psql -tAc \"SELECT 1 FROM pg_roles WHERE rolname='$(id -un)'\"" | grep -q 1 ||
        su postgres -c "psql -qc 'CREATE ROLE \"$(id -un)\" SUPERUSER LOGIN'"
}

# Printing and print preview need a printer: cupsd with a cups-pdf default printer (PDFs go to ~/PDF).
start_printer() {
    service cups start >/dev/null
    for _ in $(seq 30); do lpstat -r | grep -qx "scheduler is running" && break; sleep 1; done
    lpstat -d | grep -q : || { lpadmin -p PDF -E -v cups-pdf:/ -m lsb/usr/cups-pdf/CUPS-PDF_opt.ppd && lpadmin -d PDF; }
}

dotnet build DiagnosticManager.slnx -nologo -v q
case "${1:-}" in
    db) start_db ;;
    test)
        start_db
        start_printer
        runner=$(ls -d ~/.nuget/packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe)
        dlls=()
        for proj in tests/*/*.csproj; do
            name=$(basename "$proj" .csproj)
            dlls+=("out/bin/$name/$name.dll")
        done
        xvfb-run -a mono "$runner" "${dlls[@]}" -parallel none -noshadow
        ;;
esac
