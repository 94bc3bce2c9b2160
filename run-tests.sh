#!/usr/bin/env bash
# Installs what is missing (Mono, its xbuild, Xvfb, xdotool to click in a window, the test FTP/WebDAV servers), builds the solution and runs the tests under Mono.
# The last line it prints is "N passed, N failed".
set -u
cd "$(dirname "$0")"
if ! command -v mono >/dev/null || ! command -v xvfb-run >/dev/null || ! command -v xdotool >/dev/null || ! command -v xbuild >/dev/null; then
  export DEBIAN_FRONTEND=noninteractive
  apt-get update -qq && apt-get install -y -qq mono-devel mono-xbuild xvfb xauth xdotool >/dev/null || { echo "installing Mono, xbuild, Xvfb and xdotool failed"; exit 1; }
fi
# The local FTP and WebDAV servers the transport tests start (pyftpdlib for Debian's python3; rclone serves WebDAV).
if ! /usr/bin/python3 -c "import pyftpdlib" 2>/dev/null || ! command -v rclone >/dev/null; then
  export DEBIAN_FRONTEND=noninteractive
  apt-get update -qq && apt-get install -y -qq python3-pyftpdlib rclone >/dev/null || echo "installing pyftpdlib and rclone failed: the transport tests will fail"
fi
dotnet build LannoRexUpdate.slnx -nologo -v:q -clp:NoSummary || { echo "build failed"; echo "0 passed, 1 failed"; exit 1; }
runner=$(ls ~/.nuget/packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe)
export MONO_IOMAP=all
rm -f tests/bin/results.xml
# A run that hangs is stopped after 45 minutes (then it has no results and fails); in its own
# process group (timeout stays in it), so that a server a failed test left running is ended with it.
# Xvfb keeps running as it is when its last client closes (-noreset; xvfb-run's own screen kept):
# a program that a test starts at that moment could not open the display while the server reset.
setsid -w xvfb-run -a -s "-screen 0 1280x1024x24 -noreset" timeout --foreground -k 30 2700 mono "$runner" tests/bin/Debug/Ralbevio.LannoRex.Update.Tests.dll -noshadow -parallel none -xml tests/bin/results.xml &
runner_pid=$!
wait $runner_pid
kill -- -$runner_pid 2>/dev/null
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
