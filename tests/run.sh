#!/bin/bash
# Builds Security, installs the agent's stand-in, starts the stand-in hosts, and runs the tests
# under Xvfb; the hosts are stopped at the end. Run as root, from anywhere: bash tests/run.sh
set -e
cd "$(dirname "$0")/.."
export MONO_IOMAP=all
work="$PWD/tests/bin/run"
[ -f "$work/hosts/hosts.pid" ] && kill $(cat "$work/hosts/hosts.pid") 2> /dev/null || true
rm -rf "$work"
dotnet build Security.sln
mono stubs/Installer/bin/Debug/net48/Installer.exe "$work/agent" http://127.0.0.1 TEST-CLIENT-01
bash stubs/start-hosts.sh "$work/hosts"
trap 'kill $(cat "$work/hosts/hosts.pid")' EXIT
HOSTS_DATA="$work/hosts" xvfb-run -a dotnet test tests/Tests.csproj --no-build "$@"
