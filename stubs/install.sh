#!/bin/bash
# Stand-in for an xLab 19.10.1 installation on this machine, for the updater to work on.
# Usage: bash stubs/install.sh WORKDIR   (as root, with MariaDB running)
# - the xlab database (xLab-server.sql) with its versions table at 19.10.1 (xLab-versions.sql);
# - <CommonApplicationData>/TorsaLor/xLab/xLab.xml (/usr/share under Mono) from xLab.xml;
# - the services MYSQL_TORSALOR, xEngine and xDataServer, Running, in /usr/share/ServiceStandIn;
# - the programs of 19.10.1 in WORKDIR/C:\/Program Files/TorsaLor, which the updater reaches
#   as Path.Combine("C:\\", "Program Files") when started in WORKDIR;
# - WORKDIR/downloads: the zips of 19.10.2, laid out as on the download server.
set -euo pipefail
stubs=$(cd "$(dirname "$0")" && pwd)
work=$(mkdir -p "$1" && cd "$1" && pwd)

mysql < "$stubs/xLab-server.sql"
mysql xlab < "$stubs/xLab-versions.sql"

mkdir -p /usr/share/TorsaLor/xLab /usr/share/ServiceStandIn
cp "$stubs/xLab.xml" /usr/share/TorsaLor/xLab/xLab.xml
for service in MYSQL_TORSALOR xEngine xDataServer; do
    echo Running > "/usr/share/ServiceStandIn/$service"
done

programs="$work/C:\\/Program Files/TorsaLor"
rm -rf "$programs" "$work/downloads"
# part folder, program file, release zip on the download server
while read -r folder file zip; do
    mkdir -p "$programs/$folder" "$work/stage/$folder" "$work/downloads/$(dirname "$zip")"
    echo "$file 19.10.1" > "$programs/$folder/$file"
    echo "$file 19.10.2" > "$work/stage/$folder/$file"
    (cd "$work/stage/$folder" && python3 -m zipfile -c "$work/downloads/$zip" "$file")
done <<'PARTS'
xEngine/bin xEngine.exe xEngine/Version1910/Release/bin.zip
xEngine/Updater xUpdate.exe xEngine/Version1910/Release/xUpdate.zip
xDataServer/bin DataServer.exe xDataServer/Version1910/Release/DataServer.zip
xLab/bin xLab.exe xLab/Version1910/Release/bin.zip
PARTS
rm -rf "$work/stage"
