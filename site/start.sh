#!/usr/bin/env bash
# Builds the site, makes its database when it is missing, and serves it at http://127.0.0.1:8080/
# (nginx passing to fastcgi-mono-server4) until stopped with Ctrl-C.
set -euo pipefail
root=$(cd "$(dirname "$0")/.." && pwd)
web=$root/web
dotnet build "$root/site/Site.csproj" -nologo -v q
mkdir -p "$web/data" "$web/x" "$web/html"
db="$web/@#\$@date.config"
[ -f "$db" ] || sqlite3 "$db" < "$root/site/seed.sql"

stop() { trap - EXIT INT TERM; kill $(jobs -p) 2>/dev/null; wait; exit 0; }
trap stop EXIT INT TERM
# Mono's default proxy comes from http_proxy: the site's requests for www.cma.gov.cn reach the stand-in.
http_proxy=http://127.0.0.1:8081 MONO_IOMAP=all fastcgi-mono-server4 /applications=/:"$web"/ /socket=tcp:127.0.0.1:9000 &
nginx -p "$root/" -c site/nginx.conf -e /dev/stderr -g "daemon off; user $(id -un);" &
echo "serving http://127.0.0.1:8080/ (Ctrl-C stops)"
wait
