#!/usr/bin/env bash
# Builds the program and the tests, runs the tests under Mono, and prints last "N passed, N failed".
set -euo pipefail
cd "$(dirname "$0")/.."
export MONO_IOMAP=all
dotnet build tests/Gardalor.Tests/Gardalor.Tests.csproj -nologo -v q -clp:NoSummary
runner=$(find "${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net48" -name xunit.console.exe | head -1)
results=tests/Gardalor.Tests/bin/results.xml
status=0
# The program's container, which tests build as the start does, registers its modules with Windows Forms: an X display.
xvfb=$(command -v xvfb-run >/dev/null && echo "xvfb-run -a" || true)
$xvfb mono "$runner" tests/Gardalor.Tests/bin/Debug/net48/Gardalor.Tests.dll -noshadow -xml "$results" || status=$?
python3 - "$results" <<'PY'
import sys, xml.etree.ElementTree as ET
runs = ET.parse(sys.argv[1]).getroot().findall("assembly")
count = lambda k: sum(int(a.get(k, 0)) for a in runs)
print(f"{count('passed')} passed, {count('failed') + count('errors')} failed, {count('skipped')} skipped")
PY
exit $status
