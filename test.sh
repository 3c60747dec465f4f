#!/usr/bin/env bash
# Builds, starts the service (start.sh) and runs the HTTP tests in tests/BriroRen.Tests against it.
set -euo pipefail
ROOT=$(cd "$(dirname "$0")" && pwd)
export MONO_IOMAP=all
export BRIROREN_URL=http://127.0.0.1:${HTTP_PORT:-8089}/
export SQLSERVER_STANDIN_DIR=$ROOT/001_BriroRen/App_Data/SqlServer
"$ROOT/start.sh"
trap '"$ROOT/start.sh" stop' EXIT
dotnet test "$ROOT/tests/BriroRen.Tests/BriroRen.Tests.csproj" -nologo -v q "$@"
