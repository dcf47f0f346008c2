#!/usr/bin/env bash
# Starts the game: builds it, starts the game server and Photon server stand-ins on loopback, then the player,
# which reads commands from standard input (tap, type, wait, screen, quit). The servers stop with the player.
set -euo pipefail
cd "$(dirname "$0")/.."
API_PORT=${API_PORT:-18080}
PHOTON_PORT=${PHOTON_PORT:-15055}
dotnet build Game.sln -v q -nologo >&2
mono stubs/PhotonServer/bin/Debug/net48/PhotonServer.exe "$PHOTON_PORT" >&2 &
photon=$!
mono stubs/GameServer/bin/Debug/net48/GameServer.exe --port "$API_PORT" --photon-port "$PHOTON_PORT" >&2 &
server=$!
trap 'kill $photon $server 2>/dev/null' EXIT
sleep 2
# The game server keeps its users in memory, so each start is a new player with a fresh data folder (or --data DIR).
mono player/bin/Debug/net48/Player.exe --api "http://127.0.0.1:$API_PORT" --data "$(mktemp -d)" "$@"
