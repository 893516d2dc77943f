#!/usr/bin/env bash
# Ends what scripts/start.sh started, by the pids it recorded in the run folder ($MPPA_RUN_DIR,
# default .run/): nginx, the FastCGI host and the stand-ins.
set -uo pipefail
ROOT="$(cd "$(dirname "$0")/.." && pwd)"
RUN="${MPPA_RUN_DIR:-$ROOT/.run}"
for pidfile in "$RUN"/*.pid; do
  [ -f "$pidfile" ] || continue
  pid="$(cat "$pidfile")"
  if kill "$pid" 2>/dev/null; then
    for _ in $(seq 50); do
      kill -0 "$pid" 2>/dev/null || break
      sleep 0.2
    done
    kill -0 "$pid" 2>/dev/null && kill -9 "$pid" 2>/dev/null
  fi
  rm -f "$pidfile"
done
echo "stopped"
