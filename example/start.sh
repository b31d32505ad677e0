#!/usr/bin/env bash
# Starts the launcher with the patch-server stand-in: builds, makes the sample's two patches (the second
# carrying the game code) unless PATCHES names a folder to serve, serves them on 127.0.0.1:8000 and runs
# the example with these arguments.
set -e
cd "$(dirname "$0")/.."
dotnet build example -v q -nologo > /dev/null
out=example/bin/Debug/net10.0
dir=${PATCHES:-$(mktemp -d)}
[ -n "$PATCHES" ] || bash stubs/PatchServer/make-patches.sh "$dir" 0 README.md "$out/Resources/Code/Game.txt=Game.assetbundle"
server=$(bash stubs/PatchServer/serve.sh "$dir")
trap 'kill $server' EXIT
dotnet "$out/Example.dll" "$@"
