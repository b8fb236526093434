#!/usr/bin/env bash
# Builds, then serves src/ on http://127.0.0.1:${PORT:-8080}/ with fastcgi-mono-server4 behind nginx,
# both bound to 127.0.0.1. The application creates its database (src/App_Data/tradewaste.db) from
# App_Data/schema.sql and App_Data/sample.sql when it is missing. Ctrl-C stops both servers.
set -euo pipefail
cd "$(dirname "$0")"
root=$(pwd)
port=${PORT:-8080}
fastcgi=${FASTCGI_PORT:-9123}
run=$root/.run
dotnet build src/Welririx.Billing.TradeWaste.csproj -nologo -v q
mkdir -p "$run"
sed -e "s|@RUN@|$run|g" -e "s|@ROOT@|$root|g" -e "s|@PORT@|$port|g" -e "s|@FASTCGI@|$fastcgi|g" config/nginx.conf > "$run/nginx.conf"
fastcgi-mono-server4 /applications=/:"$root/src" /socket=tcp:127.0.0.1:"$fastcgi" > "$run/fastcgi.log" 2>&1 &
fastcgi_pid=$!
nginx -c "$run/nginx.conf" -g 'daemon off;' &
nginx_pid=$!
trap 'kill "$fastcgi_pid" "$nginx_pid" 2>/dev/null; wait' INT TERM EXIT
echo "Serving on http://127.0.0.1:$port/ (Ctrl-C stops)"
wait
