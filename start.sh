#!/usr/bin/env bash
# Starts the service on this machine: builds, starts Redis, prepares the SQL Server stand-in's catalogs,
# starts fastcgi-mono-server4 and nginx on 127.0.0.1 and prints the base URL.  `./start.sh stop` stops them.
set -euo pipefail
ROOT=$(cd "$(dirname "$0")" && pwd)
RUN=$ROOT/.run
SITE=$ROOT/001_BriroRen
HTTP_PORT=${HTTP_PORT:-8089}
FCGI_PORT=${FCGI_PORT:-9091}
REDIS_PORT=${REDIS_PORT:-6391}   # the port of Web.config's Redis setting
PRINT_PORT=${PRINT_PORT:-8095}   # the port of Web.config's print service endpoint
export MONO_IOMAP=all     # the code writes paths with backslashes
mkdir -p "$RUN"

stop() {
    [ -f "$RUN/nginx.pid" ] && kill "$(cat "$RUN/nginx.pid")" 2>/dev/null || true
    [ -f "$RUN/fastcgi.pid" ] && kill "$(cat "$RUN/fastcgi.pid")" 2>/dev/null || true
    [ -f "$RUN/print.pid" ] && kill "$(cat "$RUN/print.pid")" 2>/dev/null || true
    redis-cli -p $REDIS_PORT shutdown nosave >/dev/null 2>&1 || true
    rm -f "$RUN"/*.pid
}
if [ "${1:-}" = stop ]; then stop; exit 0; fi
stop

dotnet build "$SITE/BriroRen.csproj" -v q -nologo >"$RUN/build.log" 2>&1 || { cat "$RUN/build.log"; exit 1; }
dotnet build "$ROOT/stubs/PrintService/PrintService.csproj" -v q -nologo >>"$RUN/build.log" 2>&1 || { cat "$RUN/build.log"; exit 1; }

redis-server --port $REDIS_PORT --bind 127.0.0.1 --daemonize yes --save "" --appendonly no \
    --dir "$RUN" --pidfile "$RUN/redis.pid" --logfile "$RUN/redis.log"

# The ERP's system catalog and the account database of Web.config's DefaultLoginInfo (UFDATA_001_2020: the ERP's
# schema from stubs/U8/schema and the project's own) are made once; more accounts are added as the README says.
DATA=$SITE/App_Data/SqlServer
mkdir -p "$DATA"
[ -f "$DATA/ufsystem.db" ] || mono "$SITE/bin/SqlServerStandIn.exe" "$DATA" UFSystem "$ROOT/stubs/U8/schema/UFSystem.sql"
[ -f "$DATA/ufdata_001_2020.db" ] || mono "$SITE/bin/SqlServerStandIn.exe" "$DATA" UFDATA_001_2020 \
    "$ROOT/stubs/U8/schema/UFDATA.sql" "$SITE/Sql/Schema.sql"

# The label print service's stand-in records each print job in .run/prints.txt.
setsid mono "$ROOT/stubs/PrintService/bin/PrintServiceStandIn.exe" http://127.0.0.1:$PRINT_PORT/ "$RUN/prints.txt" \
    >"$RUN/print.log" 2>&1 < /dev/null &
echo $! > "$RUN/print.pid"

setsid fastcgi-mono-server4 /applications=/:"$SITE" /socket=tcp:127.0.0.1:$FCGI_PORT /printlog=false \
    >"$RUN/fastcgi.log" 2>&1 < /dev/null &
echo $! > "$RUN/fastcgi.pid"

cat > "$RUN/nginx.conf" <<CONF
daemon on;
user root;
pid $RUN/nginx.pid;
error_log $RUN/nginx-error.log;
events { worker_connections 256; }
http {
    access_log off;
    client_max_body_size 100m;
    client_body_temp_path $RUN/body;
    fastcgi_temp_path $RUN/fastcgi_temp;
    proxy_temp_path $RUN/proxy_temp;
    server {
        listen 127.0.0.1:$HTTP_PORT;
        root $SITE;
        location / {
            include /etc/nginx/fastcgi_params;
            fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
            fastcgi_param PATH_INFO "";
            fastcgi_read_timeout 300;
            fastcgi_pass 127.0.0.1:$FCGI_PORT;
        }
    }
}
CONF
nginx -c "$RUN/nginx.conf" -p "$RUN"

# The first request starts the application (it compiles Global.asax), so wait for it.
for i in $(seq 1 120); do
    if curl -sf "http://127.0.0.1:$HTTP_PORT/api/BarCode/TestConnect" >/dev/null; then
        echo "Service: http://127.0.0.1:$HTTP_PORT/"
        exit 0
    fi
    sleep 1
done
echo "The service did not answer; see $RUN/fastcgi.log" >&2
exit 1
