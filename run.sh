#!/usr/bin/env bash
set -e
cd "$(dirname "$0")"
command -v mono >/dev/null && command -v xvfb-run >/dev/null ||
  { apt-get update -qq && DEBIAN_FRONTEND=noninteractive apt-get install -y -qq mono-complete xvfb; }
dotnet build tests
dotnet build examples/UpdateCheck
if [ "$1" = start ]; then
  mono stubs/VpnServer/bin/Debug/net48/VpnServer.exe 18430 "${2:-1.0.3}" "تحسين الاتصال" stubs/Installer/bin/Debug/net48/Installer.exe &
  trap "kill $!" EXIT
  VPN_SERVER_URL=http://127.0.0.1:18430 mono examples/UpdateCheck/bin/Debug/net48/UpdateCheck.exe
else
  xvfb-run -a mono ~/.nuget/packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe tests/bin/Debug/net48/Tests.dll
fi
