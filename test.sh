#!/usr/bin/env bash
# Builds the game, the start and the tests, then runs every test under Mono; ends with "N passed, N failed".
set -uo pipefail
cd "$(dirname "$0")"
dotnet build tests/Tests.csproj -c Release -nologo -v q 2>&1 | grep -E "error|Warn|Build succeeded" | grep -v "warning" || true
runner="${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe"
out=tests/bin/Release/net48
export MONO_IOMAP=all
mono "$runner" "$out/Tests.dll" -parallel none -nologo -xml "$out/results.xml"
code=$?
python3 - "$out/results.xml" <<'PY'
import sys, xml.etree.ElementTree as ET
a = ET.parse(sys.argv[1]).getroot().find("assembly")
print(f"{a.get('passed')} passed, {int(a.get('failed')) + int(a.get('errors') or 0)} failed")
PY
exit $code
