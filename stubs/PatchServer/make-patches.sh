#!/usr/bin/env bash
# Patch-server stand-in's sample maker: fills DIR with Patch.txt and one Patch<N>.data zip for each FILE
# given, in order, holding that file (as NAME when FILE=NAME is given). Serve DIR with serve.sh.
# Usage: make-patches.sh DIR MINPATCH FILE[=NAME]...   (CHANNEL_URL sets Channel_1_Url)
set -e
dir=$1 min=$2
shift 2
mkdir -p "$dir"
n=0 sizes=
for arg in "$@"; do
  n=$((n + 1)) file=${arg%%=*} name=$(basename "${arg#*=}")
  python3 -c 'import sys, zipfile; zipfile.ZipFile(sys.argv[1], "w", zipfile.ZIP_DEFLATED).write(sys.argv[2], sys.argv[3])' "$dir/Patch$n.data" "$file" "$name"
  sizes="$sizes${sizes:+, }\"Patch$n\": $(wc -c < "$dir/Patch$n.data")"
done
printf '{"CurPatch": %d, "MinPatch": %d, "PatchSize": {%s}, "Channel_1_Url": "%s"}\n' \
  "$n" "$min" "$sizes" "${CHANNEL_URL:-http://127.0.0.1:8000/client}" > "$dir/Patch.txt"
