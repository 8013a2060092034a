#!/bin/bash
# Builds everything and runs all tests: bash tests/run.sh
# Starts the SQL Server replacement on a free loopback port with a temporary data folder, runs the
# xunit tests under Xvfb with Mono, stops the server, prints "N passed, N failed".
cd "$(dirname "$0")/.."
dotnet build -c Release stubs/sqlserver -v q -nologo || exit 1
dotnet build tests/optimaEdi.Tests.csproj -v q -nologo || exit 1
export SQLSERVER_DLL=$PWD/stubs/sqlserver/bin/Release/net10.0/sqlserver.dll
export SQLSERVER_DATA=$(mktemp -d)
wolny() { ! (exec 3<>/dev/tcp/127.0.0.1/$1) 2>/dev/null; }
SQLSERVER_PORT=$((20000 + RANDOM % 30000))
while ! wolny $SQLSERVER_PORT; do SQLSERVER_PORT=$((20000 + RANDOM % 30000)); done
export SQLSERVER_PORT
dotnet "$SQLSERVER_DLL" serve $SQLSERVER_PORT "$SQLSERVER_DATA" >"$SQLSERVER_DATA/server.log" 2>&1 </dev/null &
SERWER=$!
trap 'kill $SERWER 2>/dev/null; wait $SERWER 2>/dev/null; rm -rf "$SQLSERVER_DATA"' EXIT
for i in $(seq 100); do wolny $SQLSERVER_PORT || break; sleep 0.2; done
PAKIETY=$(dotnet nuget locals global-packages -l | sed 's/^global-packages: *//')
xvfb-run -a mono "$PAKIETY/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe" tests/bin/Debug/net48/optimaEdi.Tests.dll "$@" | tee "$SQLSERVER_DATA/wynik.txt"
RC=${PIPESTATUS[0]}
read -r T F S <<<"$(sed -n 's/.*Total: \([0-9]*\), Errors: [0-9]*, Failed: \([0-9]*\), Skipped: \([0-9]*\).*/\1 \2 \3/p' "$SQLSERVER_DATA/wynik.txt" | tail -1)"
if [ -z "$T" ]; then echo "no test summary from xunit"; exit 1; fi
echo "$((T - F - S)) passed, $F failed, $S skipped"
[ "$RC" = 0 ] && [ "$F" = 0 ]
