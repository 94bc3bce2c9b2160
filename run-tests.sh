#!/usr/bin/env bash
# Installs what is missing (Mono, its xbuild, Xvfb, xdotool to click in a window), builds the solution and runs the tests under Mono.
# The last line it prints is "N passed, N failed".
set -u
cd "$(dirname "$0")"
if ! command -v mono >/dev/null || ! command -v xvfb-run >/dev/null || ! command -v xdotool >/dev/null || ! command -v xbuild >/dev/null; then
  export DEBIAN_FRONTEND=noninteractive
  apt-get update -qq && apt-get install -y -qq mono-devel mono-xbuild xvfb xauth xdotool >/dev/null || { echo "installing Mono, xbuild, Xvfb and xdotool failed"; exit 1; }
fi
dotnet build LannoRexUpdate.slnx -nologo -v:q -clp:NoSummary || { echo "build failed"; echo "0 passed, 1 failed"; exit 1; }
runner=$(ls ~/.nuget/packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe)
export MONO_IOMAP=all
rm -f tests/bin/results.xml
xvfb-run -a mono "$runner" tests/bin/Debug/Ralbevio.LannoRex.Update.Tests.dll -noshadow -parallel none -xml tests/bin/results.xml
python3 - <<'PY'
import sys, xml.etree.ElementTree as ET
try:
    a = ET.parse('tests/bin/results.xml').getroot().find('assembly')
    total, failed, skipped, errors = (int(a.get(k, 0)) for k in ('total', 'failed', 'skipped', 'errors'))
except Exception as e:
    print('no test results:', e); total, failed, skipped, errors = 0, 1, 0, 0
print(f"{total - failed - skipped} passed, {failed + errors} failed" + (f", {skipped} skipped" if skipped else ""))
sys.exit(1 if failed + errors or total == 0 else 0)
PY
