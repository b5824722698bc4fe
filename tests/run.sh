#!/usr/bin/env bash
# Builds the program and its tests, runs the tests under Mono in Xvfb, and ends with "N passed, N failed".
cd "$(dirname "$0")/.." || exit 1
dotnet build tests/Tests.csproj -nologo -v q || exit 1
packages=$(dotnet nuget locals global-packages -l | sed 's/^[^:]*: *//')
out=$(MONO_IOMAP=all xvfb-run -a -s "-screen 0 1280x1024x24" mono "$packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe" tests/bin/Debug/net48/Tests.dll -parallel none 2>&1)
rc=$?
echo "$out"
# The failures again, so that a shortened log still shows them.
echo "$out" | grep -A20 '\[FAIL\]'
summary=$(echo "$out" | grep -o 'Total: [0-9]*, Errors: [0-9]*, Failed: [0-9]*, Skipped: [0-9]*' | tail -1)
read -r total errors failed skipped <<< "$(echo "$summary" | tr -dc '0-9 ' | tr -s ' ')"
echo "$(( ${total:-0} - ${errors:-0} - ${failed:-0} - ${skipped:-0} )) passed, $(( ${errors:-0} + ${failed:-0} )) failed"
[ -n "$summary" ] && exit $rc || exit 1
