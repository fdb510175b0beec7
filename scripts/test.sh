#!/usr/bin/env bash
# Builds the solution, starts a copy of the site on fresh data (port BELRIVO_TEST_PORT, 8081; the
# speech stand-in on BELRIVO_TEST_SPEECH_PORT, 8091, and the SMTP stand-in on
# BELRIVO_TEST_SMTP_PORT, 8026, which the copy's Web.config is pointed at) for the end-to-end
# tests, runs the xunit tests under Mono (20 minutes at most) and stops the site. The last line is
# "N passed, N failed".
set -u
root=$(cd "$(dirname "$0")/.." && pwd)
cd "$root"
flock /tmp/belrivo-build.lock dotnet build Belrivo.sln -nologo -v q || { echo "0 passed, 1 failed"; exit 1; }
tmp=$(mktemp -d)
cp -r Belrivo.Web "$tmp/site" && rm -rf "$tmp/site/App_Data" "$tmp/site/obj"
export BELRIVO_SITE=$tmp/site BELRIVO_RUN=$tmp/run
export BELRIVO_PORT=${BELRIVO_TEST_PORT:-8081} BELRIVO_FCGI_PORT=${BELRIVO_TEST_FCGI_PORT:-9001}
export BELRIVO_SPEECH_PORT=${BELRIVO_TEST_SPEECH_PORT:-8091}
sed -i "s|http://127.0.0.1:8090/|http://127.0.0.1:$BELRIVO_SPEECH_PORT/|" "$tmp/site/Web.config"
export BELRIVO_SMTP_PORT=${BELRIVO_TEST_SMTP_PORT:-8026}
sed -i "s|port=\"8025\"|port=\"$BELRIVO_SMTP_PORT\"|" "$tmp/site/Web.config"
export BELRIVO_ADMIN_PASSWORD=${BELRIVO_ADMIN_PASSWORD:-$(od -An -tx1 -N9 /dev/urandom | tr -d ' \n')}
export BELRIVO_URL=http://127.0.0.1:$BELRIVO_PORT/
scripts/start.sh || { echo "0 passed, 1 failed"; exit 1; }
runner="$(dotnet nuget locals global-packages -l | sed 's/^global-packages: //')xunit.runner.console/2.9.3/tools/net472"
# The runner runs beside a copy of the tests, in one AppDomain (Mono can hang unloading another
# after the run) and so with the tests' configuration as its own; the timeout bounds any other hang.
cp -r tests/Belrivo.Tests/bin/Debug/net48 "$tmp/tests" && cp "$runner"/*.exe "$runner"/*.dll "$tmp/tests/"
cp "$tmp/tests/Belrivo.Tests.dll.config" "$tmp/tests/xunit.console.exe.config"
(cd "$tmp/tests" && timeout -k 10 1200 mono xunit.console.exe Belrivo.Tests.dll -noshadow -noappdomain -xml "$tmp/results.xml")
rc=$?
scripts/stop.sh >/dev/null
passed=$(grep -o 'passed="[0-9]*"' "$tmp/results.xml" 2>/dev/null | head -1 | grep -o '[0-9]*')
failed=$(grep -o 'failed="[0-9]*"' "$tmp/results.xml" 2>/dev/null | head -1 | grep -o '[0-9]*')
echo "${passed:-0} passed, ${failed:-1} failed"
exit $rc
