#!/usr/bin/env bash
# Builds and starts BelroLio.UI under Mono. Unless something already listens on port 1433, it
# starts the SQL Server stand-in there, with its data in stubs/SqlServer/belrolio.db, and stops
# it when the program closes.
set -euo pipefail
cd "$(dirname "$0")"
dotnet build BelroLio.slnx
export PATH="$PWD/stubs:$PATH" MONO_IOMAP=all
if ! (echo > /dev/tcp/127.0.0.1/1433) 2>/dev/null; then
  dotnet stubs/SqlServer/bin/Debug/net10.0/SqlServer.dll 1433 "$PWD/stubs/SqlServer/belrolio.db" &
  trap 'kill $!' EXIT
  until (echo > /dev/tcp/127.0.0.1/1433) 2>/dev/null; do sleep 0.2; done
fi
mono BelroLio.UI/bin/Debug/net48/BelroLio.UI.exe
