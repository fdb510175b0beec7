#!/usr/bin/env bash
# Stops what scripts/start.sh started, by the process ids it kept.
root=$(cd "$(dirname "$0")/.." && pwd)
run=${BELRIVO_RUN:-$root/.run}
[ -f "$run/nginx.pid" ] && kill "$(cat "$run/nginx.pid")" 2>/dev/null
[ -f "$run/fastcgi.pid" ] && kill "$(cat "$run/fastcgi.pid")" 2>/dev/null
[ -f "$run/speech.pid" ] && kill "$(cat "$run/speech.pid")" 2>/dev/null
[ -f "$run/smtp.pid" ] && kill "$(cat "$run/smtp.pid")" 2>/dev/null
rm -f "$run/nginx.pid" "$run/fastcgi.pid" "$run/speech.pid" "$run/smtp.pid"
echo "Belrivo stopped"
