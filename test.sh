#!/usr/bin/env bash
# Builds both programs and the tests, then runs the tests with the xunit console runner under mono.
set -euo pipefail
cd "$(dirname "$0")"
dotnet build Tests/Tests.csproj -nologo -v q
runner=$(find "${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net48" -name xunit.console.exe | head -n 1)
cd Tests/bin/Debug
set +e
MONO_IOMAP=all xvfb-run -a mono "$runner" Tests.dll -noshadow | tee /tmp/xunit.$$.log | grep -v -e '^[0-9A-Z]\{9\};' -e '^==> '
rc=${PIPESTATUS[0]}
set -e
summary=$(grep -E 'Total: [0-9]+' /tmp/xunit.$$.log | tail -n 1)
total=$(sed -E 's/.*Total: ([0-9]+).*/\1/' <<<"$summary")
failed=$(sed -E 's/.*Failed: ([0-9]+).*/\1/' <<<"$summary")
errors=$(sed -E 's/.*Errors: ([0-9]+).*/\1/' <<<"$summary")
rm -f /tmp/xunit.$$.log
echo "$((total - failed - errors)) passed, $((failed + errors)) failed"
exit $rc
