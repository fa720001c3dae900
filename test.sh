#!/usr/bin/env bash
# Builds everything, starts the SQL Server stand-in on its own port with a fresh database,
# runs the tests under Xvfb and Mono, then stops the stand-in.
set -euo pipefail
cd "$(dirname "$0")"
dotnet build BelroLio.slnx
export PATH="$PWD/stubs:$PATH" MONO_IOMAP=all
data=$(mktemp -d)
dotnet stubs/SqlServer/bin/Debug/net10.0/SqlServer.dll 14330 "$data/test.db" &
trap 'kill $!; rm -rf "$data"' EXIT
until (echo > /dev/tcp/127.0.0.1/14330) 2>/dev/null; do sleep 0.2; done
xvfb-run -a dotnet test BelroLio.slnx --no-build "$@"
