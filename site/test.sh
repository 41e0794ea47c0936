#!/usr/bin/env bash
# Builds everything and runs all tests; prints "N passed, N failed" at the end.
set -uo pipefail
cd "$(dirname "$0")/.."
log=$(mktemp)
dotnet test tests/Tests.csproj 2>&1 | tee "$log"
rc=${PIPESTATUS[0]}
sed -n 's/.*Failed: *\([0-9]*\), Passed: *\([0-9]*\),.*/tests: \2 passed, \1 failed/p' "$log"
exit $rc
