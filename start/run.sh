#!/bin/sh
# Starts the content server on placeholder content, runs the start, stops the server. Usage: start/run.sh [data folder]
# Builds into $ART (default /tmp/game-start); the data folder defaults to $ART/data: a second run finds the files there.
set -e
ROOT=$(cd "$(dirname "$0")/.." && pwd)
ART=${ART:-/tmp/game-start}
grep -q "genbuild.gamedata.example" /etc/hosts || echo "127.0.0.1 gamedata.example genbuild.gamedata.example" >> /etc/hosts
mkdir -p "$ART/content/10"
for p in start/Start.csproj stubs/ContentServer/ContentServer.csproj; do
	dotnet build "$ROOT/$p" --artifacts-path "$ART" -nologo > "$ART/build.log" || { cat "$ART/build.log"; exit 1; }
done
# The placeholder content: blank files and 10/VERSION.txt listing them (name:size:version, joined by #).
LIST=""
for f in level3 level4 level5 level6 level7 level8 Player Camera GUI Managers; do
	head -c 4096 /dev/zero > "$ART/content/10/$f.obb"
	LIST="$LIST#$f.obb:4096:10"
done
printf %s "${LIST#\#}" > "$ART/content/10/VERSION.txt"
mono "$ART/bin/ContentServer/debug/ContentServer.exe" "$ART/content" &
SERVER=$!
trap 'kill $SERVER' EXIT
sleep 1
mono "$ART/bin/Start/debug/Start.exe" "${1:-$ART/data}"
