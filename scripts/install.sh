#!/usr/bin/env bash
# Installs what the project needs from Debian's registry: Mono (runs the net48 build and its
# tests), the FastCGI host and nginx (serve the web application), PostgreSQL (the database).
set -euo pipefail
need=()
for p in mono-complete mono-fastcgi-server4 nginx-light postgresql; do
  dpkg-query -W -f='${Status}' "$p" 2>/dev/null | grep -q "install ok installed" || need+=("$p")
done
if [ ${#need[@]} -gt 0 ]; then
  apt-get update
  DEBIAN_FRONTEND=noninteractive apt-get install -y "${need[@]}"
fi
# The Windows time-zone ids that ExportTransactionsClass asks for (Mono looks them up by name in /usr/share/zoneinfo).
[ -e "/usr/share/zoneinfo/W. Europe Standard Time" ] || ln -s Europe/Berlin "/usr/share/zoneinfo/W. Europe Standard Time"
[ -e "/usr/share/zoneinfo/E. Europe Standard Time" ] || ln -s Europe/Chisinau "/usr/share/zoneinfo/E. Europe Standard Time"
