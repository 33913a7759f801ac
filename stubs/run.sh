#!/bin/bash
# Starts UpdaterV10 here on the stand-in xLab installation of stubs/install.sh, in ./run,
# with its downloads served by python3's http.server on 127.0.0.1:8765. Exits with the
# program's exit code.
# Usage, from the project's root, as root: bash stubs/run.sh
set -euo pipefail
cd "$(dirname "$0")/.."
mysqladmin ping >/dev/null 2>&1 || service mariadb start
dotnet build src/UpdaterV10.csproj -nologo -v q
bash stubs/install.sh run
rm -rf run/app && cp -r src/bin/Debug/net48 run/app
sed -i 's#https://downloads.example/downloads/#http://127.0.0.1:8765/#' run/app/UpdaterV10.exe.config
python3 -m http.server 8765 --bind 127.0.0.1 --directory run/downloads >run/downloads.log 2>&1 &
trap 'kill $!' EXIT
export FONTCONFIG_FILE=$PWD/stubs/fonts.conf
cd run
if [ -n "${DISPLAY:-}" ]; then
    mono app/UpdaterV10.exe
else
    xvfb-run -a -s "-screen 0 1024x768x24 -dpi 96" mono app/UpdaterV10.exe
fi
