#!/usr/bin/env bash
# Builds everything, starts the site (site/start.sh), runs all tests, stops the site;
# prints "N passed, N failed" at the end.
set -uo pipefail
cd "$(dirname "$0")/.."
dotnet build tests/Tests.csproj -nologo -v q || exit 1
bash site/start.sh > /tmp/weather-site.log 2>&1 &
site=$!
for i in $(seq 60); do
    curl -s -o /dev/null http://127.0.0.1:8080/Default.aspx && break
    sleep 1
done
log=$(mktemp)
dotnet test tests/Tests.csproj --no-build 2>&1 | tee "$log"
rc=${PIPESTATUS[0]}
kill $site; wait $site
sed -n 's/.*Failed: *\([0-9]*\), Passed: *\([0-9]*\),.*/tests: \2 passed, \1 failed/p' "$log"
exit $rc
