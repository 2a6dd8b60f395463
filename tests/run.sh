#!/usr/bin/env bash
# Builds the solution and runs every test: the xunit tests under Mono, then the service end to
# end under mono-service. Needs what .ci/run installs (Mono, mono-service, unixODBC, psqlODBC,
# PostgreSQL); run as root, since it starts PostgreSQL and fills the Automation folder.
set -u
root=$(cd "$(dirname "$0")/.." && pwd)
cd "$root" || exit 1

# PostgreSQL with the database that the extraction tests read over ODBC.
pg_ctlcluster 15 main start 2> /dev/null
su postgres -c "psql -tAc \"SELECT 1 FROM pg_roles WHERE rolname = 'agent'\"" | grep -q 1 ||
  su postgres -c "psql -c \"CREATE USER agent PASSWORD 'agent'\"" || exit 1
su postgres -c "psql -tAc \"SELECT 1 FROM pg_database WHERE datname = 'agent'\"" | grep -q 1 ||
  su postgres -c "psql -c 'CREATE DATABASE agent OWNER agent'" || exit 1

# The stand-in macros in the Automation folder (ProgramFiles is "" under Mono).
automation=/IxveLia/SelroVex/Automation
mkdir -p "$automation" && cp -L stubs/macros/*.exe "$automation/" || exit 1

dotnet build Agent.slnx || exit 1
MONO_IOMAP=all dotnet test tests/Tests.csproj --no-build 2>&1 | tee "${TMPDIR:-/tmp}/unit-tests.log"
unit=${PIPESTATUS[0]}
bash tests/service_e2e.sh
service=$?

summary=$(grep -oE 'Failed: +[0-9]+, Passed: +[0-9]+' "${TMPDIR:-/tmp}/unit-tests.log" | tail -1)
failed=$(echo "$summary" | grep -oE 'Failed: +[0-9]+' | grep -oE '[0-9]+')
passed=$(echo "$summary" | grep -oE 'Passed: +[0-9]+' | grep -oE '[0-9]+')
echo "unit: ${passed:-0} passed, ${failed:-0} failed"
[ "$unit" -eq 0 ] && [ "$service" -eq 0 ]
