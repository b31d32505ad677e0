#!/usr/bin/env bash
# Patch-server stand-in: a static file server on 127.0.0.1:PORT (8000) over DIR; returns once it answers.
# Usage: serve.sh DIR [PORT]   (it prints its process id; kill that to stop it)
python3 -m http.server "${2:-8000}" --bind 127.0.0.1 -d "$1" > /dev/null 2>&1 &
for _ in $(seq 50); do (exec 3<> "/dev/tcp/127.0.0.1/${2:-8000}") 2> /dev/null && break; sleep 0.1; done
echo $!
