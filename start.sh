#!/bin/bash
# Builds the console, starts a stand-in engine (port 8080) and a stand-in load balancer with two
# backends (port 8090), then the stand-in console with the snap-in (or with the console file given).
set -e
cd "$(dirname "$0")"
dotnet build tests/ManagementConsole.Tests.csproj -nologo -v q
export MONO_IOMAP=all USERPROFILE="$HOME" PATH="$PWD/stubs/bin:$PATH"
server=stubs/EngineServer/bin/Debug/net48/EngineServer.exe
mono $server --port 8080 --mode engine --kind gui > engine.log &
engine=$!
mono $server --port 8090 --mode balancer --kind gui > balancer.log &
balancer=$!
trap 'kill $engine $balancer 2> /dev/null' EXIT
console=stubs/ManagementConsole/bin/Debug/net48/Microsoft.ManagementConsole.exe
mono $console "${1:-/snapin:src/bin/Debug/net48/Welravo.JalreTec.ManagementConsole.dll}"
