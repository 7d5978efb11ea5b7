#!/usr/bin/env bash
# Starts the word server replacement on this machine, runs the host on a first scene (menu or
# main_menu) with http_proxy pointing at it, and stops the server when the host ends.
set -e
cd "$(dirname "$0")/.."
dotnet build example/Host.csproj -nologo -v q </dev/null >&2
dotnet build stubs/WordServer/WordServer.csproj -nologo -v q </dev/null >&2
port=${WORDSERVER_PORT:-5080}
dotnet stubs/WordServer/bin/Debug/net10.0/WordServer.dll "http://127.0.0.1:$port" >/dev/null &
server=$!
trap 'kill $server 2>/dev/null' EXIT
until (exec 3<>"/dev/tcp/127.0.0.1/$port") 2>/dev/null; do sleep 0.2; done
http_proxy="http://127.0.0.1:$port" dotnet example/bin/Debug/net10.0/Host.dll "${1:-menu}"
