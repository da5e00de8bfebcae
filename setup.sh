#!/usr/bin/env bash
# Installs what this machine lacks to build, test and run the game (Debian, as root).
set -euo pipefail
cd "$(dirname "$0")"

packages="xvfb xauth libsdl2-2.0-0 libopenal-dev fonts-dejavu-core ffmpeg"
missing=""
for p in $packages; do
    dpkg -s "$p" >/dev/null 2>&1 || missing="$missing $p"
done
if [ -n "$missing" ]; then
    apt-get update -qq
    DEBIAN_FRONTEND=noninteractive apt-get install -y -qq $missing >/dev/null
fi

# MGCB runs mgcb-ffprobe and mgcb-ffmpeg from PATH for sounds.
ln -sf "$(command -v ffprobe)" /usr/local/bin/mgcb-ffprobe
ln -sf "$(command -v ffmpeg)" /usr/local/bin/mgcb-ffmpeg

dotnet tool restore
