#!/usr/bin/env bash
# Builds, starts the service (start.sh) and runs the HTTP tests in tests/BriroRen.Tests against it.
set -euo pipefail
ROOT=$(cd "$(dirname "$0")" && pwd)
export MONO_IOMAP=all
export BRIROREN_URL=http://127.0.0.1:${HTTP_PORT:-8089}/
export SQLSERVER_STANDIN_DIR=$ROOT/001_BriroRen/App_Data/SqlServer
"$ROOT/start.sh"
trap '"$ROOT/start.sh" stop' EXIT
set +e
dotnet test "$ROOT/tests/BriroRen.Tests/BriroRen.Tests.csproj" -nologo -v q "$@" | tee "$ROOT/.run/test.log"
status=${PIPESTATUS[0]}
set -e
# The runner's summary as a plain "N passed, N failed" line.
sed -n 's/.*Failed: *\([0-9]*\), Passed: *\([0-9]*\).*/\2 passed, \1 failed/p' "$ROOT/.run/test.log" | tail -1
exit $status
