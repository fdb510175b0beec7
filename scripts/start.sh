#!/usr/bin/env bash
# Starts Belrivo on 127.0.0.1: builds if needed, creates the databases on first start and the
# account "admin" (password from BELRIVO_ADMIN_PASSWORD), then runs fastcgi-mono-server4 behind
# nginx, with the speech stand-in (stubs/SpeechService) that Web.config's SpeechServiceUrl points at
# and the SMTP stand-in (stubs/SmtpPickup) that writes the site's mail into App_Data/Mail.
# BELRIVO_PORT (8080), BELRIVO_FCGI_PORT (9000), BELRIVO_SPEECH_PORT (8090) and BELRIVO_SMTP_PORT
# (8025, Web.config's smtp network port) choose the ports;
# BELRIVO_SITE runs a copy of the site folder instead of Belrivo.Web (the tests do).
# scripts/stop.sh stops it.
set -eu
root=$(cd "$(dirname "$0")/.." && pwd)
site=${BELRIVO_SITE:-$root/Belrivo.Web}
run=${BELRIVO_RUN:-$root/.run}
port=${BELRIVO_PORT:-8080}
fcgi=${BELRIVO_FCGI_PORT:-9000}
speech=${BELRIVO_SPEECH_PORT:-8090}
smtp=${BELRIVO_SMTP_PORT:-8025}
mkdir -p "$run"
"$root/scripts/stop.sh" >/dev/null 2>&1 || true

flock /tmp/belrivo-build.lock dotnet build "$root/Belrivo.sln" -nologo -v q >"$run/build.log" 2>&1 || { cat "$run/build.log"; exit 1; }
flock /tmp/belrivo-build.lock dotnet build "$root/tools/Belrivo.Setup/Belrivo.Setup.csproj" -nologo -v q -o "$run/setup" >>"$run/build.log" 2>&1 || { cat "$run/build.log"; exit 1; }
# The machine key that hashes the staff passwords: made once, kept with the site's data.
mkdir -p "$site/App_Data"
if [ ! -f "$site/App_Data/machineKey.config" ]; then
  hex() { od -An -tx1 -N"$1" /dev/urandom | tr -d ' \n'; }
  echo "<machineKey validationKey=\"$(hex 64)\" decryptionKey=\"$(hex 32)\" validation=\"SHA1\" decryption=\"AES\" />" >"$site/App_Data/machineKey.config"
fi
cp "$site/App_Data/machineKey.config" "$run/setup/machineKey.config"
mono "$run/setup/Belrivo.Setup.exe" "$site"

python3 "$root/stubs/SpeechService/speech_service.py" "$speech" >"$run/speech.log" 2>&1 &
echo $! >"$run/speech.pid"
python3 "$root/stubs/SmtpPickup/smtp_pickup.py" "$smtp" "$site/App_Data/Mail" >"$run/smtp.log" 2>&1 &
echo $! >"$run/smtp.pid"

export MONO_IOMAP=all
cd "$site"
fastcgi-mono-server4 /applications=/:"$site"/ /socket=tcp:127.0.0.1:$fcgi /loglevels=Standard >"$run/fastcgi.log" 2>&1 &
echo $! >"$run/fastcgi.pid"

cat >"$run/nginx.conf" <<CONF
worker_processes 1;
pid $run/nginx.pid;
error_log $run/nginx-error.log;
events { worker_connections 64; }
http {
  access_log $run/nginx-access.log;
  client_body_temp_path $run/tmp;
  fastcgi_temp_path $run/tmp;
  proxy_temp_path $run/tmp;
  uwsgi_temp_path $run/tmp;
  scgi_temp_path $run/tmp;
  client_max_body_size 20m;
  server {
    listen 127.0.0.1:$port;
    root $site;
    location / {
      include /etc/nginx/fastcgi_params;
      fastcgi_param PATH_INFO "";
      fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
      fastcgi_pass 127.0.0.1:$fcgi;
    }
  }
}
CONF
mkdir -p "$run/tmp"
nginx -c "$run/nginx.conf"
for i in $(seq 1 60); do
  curl -s -o /dev/null -w "%{http_code}" "http://127.0.0.1:$port/Account/Login" | grep -q 200 && break
  sleep 2
done
echo "Belrivo runs at http://127.0.0.1:$port/"
