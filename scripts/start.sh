#!/usr/bin/env bash
# Starts the MPPA Web API on this machine: creates the database if it is absent, builds the site if
# its bin/ is missing, starts the stand-ins, fastcgi-mono-server4 on the site folder and nginx on
# 127.0.0.1:$MPPA_HTTP_PORT in front of it, waits until the API answers and prints its URL.
# Ports and timeout come from scripts/settings.env. Pids and logs go to the run folder
# ($MPPA_RUN_DIR, default .run/); scripts/stop.sh ends what this started.
# Stand-ins: each name in MPPA_STANDINS is started as mono stubs/<Name>/bin/<Name>.exe, with the
# settings in its environment; its pid goes to $MPPA_RUN_DIR/<Name>.pid.
set -euo pipefail
ROOT="$(cd "$(dirname "$0")/.." && pwd)"
cd "$ROOT"
set -a
. scripts/settings.env
set +a
SITE="$(cd "${MPPA_SITE:-$ROOT/MPPAWebServices/src/MPPAWebServices}" && pwd)"
RUN="${MPPA_RUN_DIR:-$ROOT/.run}"
CHECK_PATH="${MPPA_CHECK_PATH:-/api/Currency/Get}"
export MPPA_RUN_DIR="$RUN"
mkdir -p "$RUN/nginx-tmp"
chmod 777 "$RUN/nginx-tmp"
# The site's folder for uploaded files (ImagesController reads multipart bodies into ~/Uploads).
mkdir -p "$SITE/Uploads"

if [ -f "$RUN/nginx.pid" ] && kill -0 "$(cat "$RUN/nginx.pid")" 2>/dev/null; then
  echo "already running: http://127.0.0.1:$MPPA_HTTP_PORT/"
  exit 0
fi

# The database (schema and seed) when it is absent.
if [ -f scripts/db.sh ]; then
  bash scripts/db.sh --if-absent
fi

# The site's build when its bin/ is missing.
for project in "$SITE"/*.csproj; do
  if [ -f "$project" ] && [ ! -f "$SITE/bin/$(basename "$project" .csproj).dll" ]; then
    dotnet build "$project"
  fi
done

# The stand-ins (stubs/<Name>/bin/<Name>.exe), each keeping what it is told under the run folder.
export MPPA_MAIL_DIR="$RUN/mail" MPPA_CARDIMPORT_DIR="$RUN/cardimport" MPPA_PUSH_DIR="$RUN/push" MPPA_EXPORTED_STATIONS_DIR="$SITE/Assets/ExportedStations"
export MPPA_DB_CONNECTION="Host=$MPPA_DB_HOST;Port=$MPPA_DB_PORT;Database=$MPPA_DB_NAME;Username=$MPPA_DB_USER;Password=$MPPA_DB_PASSWORD"
for name in $MPPA_STANDINS; do
  if [ -f "stubs/$name/bin/$name.exe" ]; then
    setsid mono "stubs/$name/bin/$name.exe" > "$RUN/$name.log" 2>&1 < /dev/null &
    echo $! > "$RUN/$name.pid"
  fi
done

# The FastCGI host of the site.
MONO_IOMAP=all setsid fastcgi-mono-server4 "/applications=/:$SITE/" "/socket=tcp:127.0.0.1:$MPPA_FCGI_PORT" \
  "/logfile=$RUN/fastcgi.log" /loglevels=Standard > "$RUN/fastcgi.out" 2>&1 < /dev/null &
echo $! > "$RUN/fastcgi.pid"

# nginx in front of it.
cat > "$RUN/nginx.conf" <<CONF
daemon on;
pid $RUN/nginx.pid;
error_log $RUN/nginx-error.log;
worker_processes 1;
events { worker_connections 256; }
http {
  access_log $RUN/nginx-access.log;
  client_max_body_size 100m;
  client_body_temp_path $RUN/nginx-tmp/body;
  fastcgi_temp_path $RUN/nginx-tmp/fastcgi;
  proxy_temp_path $RUN/nginx-tmp/proxy;
  uwsgi_temp_path $RUN/nginx-tmp/uwsgi;
  scgi_temp_path $RUN/nginx-tmp/scgi;
  fastcgi_read_timeout 300s;
  # A request without a body reaches the site with Content-Length 0 (as under IIS), not none: Web API
  # reads a [FromBody] parameter of a GET as its default instead of answering 415.
  map \$content_length \$content_length_or_0 { "" 0; default \$content_length; }
  server {
    listen 127.0.0.1:$MPPA_HTTP_PORT;
    root $SITE;
    location / {
      fastcgi_pass 127.0.0.1:$MPPA_FCGI_PORT;
      include /etc/nginx/fastcgi_params;
      fastcgi_param PATH_INFO "";
      fastcgi_param CONTENT_LENGTH \$content_length_or_0;
      fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
    }
  }
}
CONF
nginx -c "$RUN/nginx.conf" -p "$RUN/"

# Wait for the API's first answer (nginx answers 502/504 while the FastCGI host is not ready).
status_line() {
  exec 3<>"/dev/tcp/127.0.0.1/$MPPA_HTTP_PORT" || return 1
  printf 'GET %s HTTP/1.0\r\nHost: 127.0.0.1\r\n\r\n' "$CHECK_PATH" >&3
  local line=""
  read -r -t 120 line <&3 || true
  exec 3<&-
  echo "$line"
}
deadline=$((SECONDS + MPPA_START_TIMEOUT))
while true; do
  line="$(status_line 2>/dev/null || true)"
  case "$line" in
    HTTP/*" 502 "*|HTTP/*" 504 "*|"") ;;
    HTTP/*) break ;;
  esac
  if [ $SECONDS -ge $deadline ]; then
    echo "the API did not answer within $MPPA_START_TIMEOUT s; logs in $RUN" >&2
    tail -n 20 "$RUN/fastcgi.out" "$RUN/nginx-error.log" >&2 || true
    bash "$ROOT/scripts/stop.sh"
    exit 1
  fi
  sleep 1
done
echo "MPPA Web API: http://127.0.0.1:$MPPA_HTTP_PORT/"
