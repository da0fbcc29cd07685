#!/bin/bash
# Bouwt de webservice en start MariaDB, de SQL Server-vervanger, fastcgi-mono-server4 en nginx.
# Zonder argumenten blijft het draaien tot het gestopt wordt; met argumenten voert het dat commando
# uit zodra de webservice antwoordt en eindigt met zijn status. Wat het startte, stopt het.
set -e
cd "$(dirname "$0")"
RUN=$PWD/run
rm -rf "$RUN"
mkdir -p "$RUN"
dotnet build src

stop()
{
    kill $(cat "$RUN"/*.pid) 2>/dev/null || true
    wait
}
trap stop EXIT
trap exit INT TERM

# Een nieuwe MariaDB in de run-map, met het schema van de webservice
mariadb-install-db --no-defaults --user=root --datadir="$RUN/mariadb" --auth-root-authentication-method=normal --skip-test-db > "$RUN/mariadb.log"
mariadbd --no-defaults --user=root --datadir="$RUN/mariadb" --socket="$RUN/mariadb.sock" --skip-networking 2>> "$RUN/mariadb.log" &
echo $! > "$RUN/mariadb.pid"
until mariadb-admin --no-defaults -S "$RUN/mariadb.sock" -uroot ping > /dev/null 2>&1; do sleep 0.2; done
mariadb --no-defaults -S "$RUN/mariadb.sock" -uroot < src/App_Data/Lantanex.sql

/usr/bin/python3 stubs/sqlserver.py "$RUN/mariadb.sock" 2> "$RUN/sqlserver.log" &
echo $! > "$RUN/sqlserver.pid"
fastcgi-mono-server4 /applications=/:"$PWD/src" /socket=tcp:127.0.0.1:9000 > "$RUN/fastcgi.log" 2>&1 &
echo $! > "$RUN/fastcgi.pid"
nginx -p "$PWD" -c nginx.conf &
echo $! > "$RUN/nginx.pid"

URL=http://127.0.0.1:8080/WebserviceDeLantanex.asmx
timeout 300 bash -c "until curl -sf '$URL?WSDL' > /dev/null; do sleep 1; done"
echo "De webservice draait op $URL"
if [ $# -eq 0 ]; then
    wait
else
    "$@"
fi
