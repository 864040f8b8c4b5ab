#!/usr/bin/env bash
# Starts the program: builds it, starts the server stand-in on 127.0.0.1:5080 (its log goes to
# backend.log), then the player with this script's options, which reads the typed commands on
# standard input.
set -euo pipefail
cd "$(dirname "$0")"
dotnet build Client.slnx -nologo -v q >/dev/null
dotnet stubs/Backend/bin/Debug/net10.0/Backend.dll --urls http://127.0.0.1:5080 >backend.log 2>&1 &
server=$!
trap 'kill $server' EXIT
until grep -q "Now listening" backend.log; do sleep 0.2; done
ADBOARD_SERVER=http://127.0.0.1:5080 mono Player/bin/Debug/net48/Player.exe "$@"
