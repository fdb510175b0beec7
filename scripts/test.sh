#!/usr/bin/env bash
# Builds the solution and runs the xunit tests under Mono; the last line is "N passed, N failed".
set -u
cd "$(dirname "$0")/.."
dotnet build Belrivo.sln -nologo -v q || { echo "0 passed, 1 failed"; exit 1; }
runner="$(dotnet nuget locals global-packages -l | sed 's/^global-packages: //')xunit.runner.console/2.9.3/tools/net472/xunit.console.exe"
export MONO_IOMAP=all
mono "$runner" tests/Belrivo.Tests/bin/Debug/net48/Belrivo.Tests.dll -noshadow -xml /tmp/belrivo-tests.xml
rc=$?
passed=$(grep -o 'passed="[0-9]*"' /tmp/belrivo-tests.xml | head -1 | grep -o '[0-9]*')
failed=$(grep -o 'failed="[0-9]*"' /tmp/belrivo-tests.xml | head -1 | grep -o '[0-9]*')
echo "${passed:-0} passed, ${failed:-1} failed"
exit $rc
