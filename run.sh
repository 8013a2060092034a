#!/bin/bash
# Starts the program with a job: ./run.sh <job> …  (without a job it lists the jobs).
# Builds when needed, starts the SQL Server replacement on 127.0.0.1:14330 (data in ./data) when it
# is not running, lays the ERP and source databases on first use, then runs the program.
set -e
D="$(cd "$(dirname "$0")" && pwd)"
cd "$D"
PORT=14330
SRV=stubs/sqlserver/bin/Release/net10.0/sqlserver.dll
EXE=src/optimaEdi/bin/Debug/net48/optimaEdi.exe
buduj() # output, project, build options: builds when the output is missing or older than a source
{
    if [ ! -f "$1" ] || [ -n "$(find src stubs \( -name bin -o -name obj \) -prune -o -newer "$1" \( -name '*.cs' -o -name '*.sql' -o -name '*.config' -o -name '*.csproj' \) -print | head -1)" ]; then
        local out
        out=$(dotnet build "$2" -v q -nologo "${@:3}" 2>&1) || { echo "$out" >&2; exit 1; }
    fi
}
buduj "$EXE" src/optimaEdi
buduj "$SRV" stubs/sqlserver -c Release
mkdir -p data
lay() # catalog, prefix of the program's scripts
{
    [ -f "data/.$1" ] && return
    dotnet "$SRV" script data "$1" stubs/erp/*.sql src/optimaEdi/Sql/"$2".*.sql || { rm -f "data/$1.db"; exit 1; }
    touch "data/.$1"
}
lay ERP Erp
lay ZRODLO Zrodlo
if ! (exec 3<>/dev/tcp/127.0.0.1/$PORT) 2>/dev/null; then
    nohup dotnet "$SRV" serve $PORT data >data/sqlserver.log 2>&1 </dev/null &
    for i in $(seq 50); do (exec 3<>/dev/tcp/127.0.0.1/$PORT) 2>/dev/null && break; sleep 0.2; done
fi
cd "$OLDPWD"  # back in the caller's folder: file arguments of a job are relative to it
exec mono "$D/$EXE" "$@"
