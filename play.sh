#!/usr/bin/env bash
# Starts the app: builds the player and the server stand-in, starts the server on a free loopback port,
# runs the player against it with the given arguments (default --data ./appdata), stops the server after.
set -e
here=$(dirname "$(realpath "$0")")
args=("$@")
data=./appdata
for ((i = 0; i < ${#args[@]}; i++)); do
  [ "${args[i]}" = "--data" ] && data=${args[i+1]}
done
[[ " ${args[*]} " == *" --data "* ]] || args=(--data ./appdata "${args[@]}")
serverdata=$(realpath -m "$(dirname "$data")/serverdata")

build() { out=$(dotnet build "$1" -nologo -v q 2>&1) || { echo "$out" >&2; exit 1; }; }
build "$here/stubs/server/server.csproj"
log=$(mktemp)
(cd "$here" && exec dotnet stubs/server/bin/Debug/net10.0/server.dll --port 0 --data "$serverdata") >"$log" 2>&1 &
server=$!
trap 'kill $server 2>/dev/null; wait $server 2>/dev/null; rm -f "$log"' EXIT
# The player builds while the server starts.
build "$here/player/Player.csproj"
for _ in $(seq 300); do
  url=$(grep -o 'http://127.0.0.1:[0-9]*' "$log" | head -n 1) && [ -n "$url" ] && break
  kill -0 $server 2>/dev/null || { cat "$log" >&2; exit 1; }
  sleep 0.1
done
[ -n "$url" ] || { echo "server did not start" >&2; exit 1; }
dotnet "$here/player/bin/Debug/net10.0/player.dll" --server "$url/" "${args[@]}"
