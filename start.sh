#!/usr/bin/env bash
# Starts the database and hosts the services the way IIS does: MariaDB loaded from Database/,
# the SQL Server stand-in (stubs/SqlServer) in front of it, and Mono's ASP.NET FastCGI host
# behind nginx on http://localhost:8080. `./start.sh stop` stops them. The stand-in's port and
# the database name are the ones in the Web.config connection string, the host's ports those in
# host/nginx.conf.
set -e
cd "$(dirname "$0")"
top=$(pwd)
mkdir -p run
config=DalsaNoServices/src/Web.config
sql_port=$(grep -o 'Data Source=127.0.0.1,[0-9]*' $config | cut -d, -f2)
database=$(grep -o 'Initial Catalog=[A-Za-z0-9_]*' $config | cut -d= -f2)
web_port=$(grep -o 'listen 127.0.0.1:[0-9]*' host/nginx.conf | cut -d: -f2)
fastcgi_port=$(grep -o 'fastcgi_pass 127.0.0.1:[0-9]*' host/nginx.conf | cut -d: -f2)

stop() {
    [ -f run/nginx.pid ] && nginx -p "$top/" -c host/nginx.conf -s stop 2>/dev/null || true
    for name in fastcgi sqlserver; do
        [ -f run/$name.pid ] && kill "$(cat run/$name.pid)" 2>/dev/null || true
        rm -f run/$name.pid
    done
}
if [ "${1:-}" = "stop" ]; then stop; exit 0; fi
stop

# MariaDB, with a fresh database loaded from Database/.
mariadb-admin -uroot status >/dev/null 2>&1 || service mariadb start >/dev/null
# The time zones, for a reservation's wait in its company's own time.
mariadb-tzinfo-to-sql /usr/share/zoneinfo 2>/dev/null | mariadb -uroot mysql
mariadb -uroot <<SQL
DROP DATABASE IF EXISTS $database;
CREATE DATABASE $database CHARACTER SET utf8mb4;
CREATE USER IF NOT EXISTS 'shuttle'@'localhost' IDENTIFIED BY 'shuttle';
CREATE USER IF NOT EXISTS 'shuttle'@'127.0.0.1' IDENTIFIED BY 'shuttle';
GRANT ALL ON $database.* TO 'shuttle'@'localhost';
GRANT ALL ON $database.* TO 'shuttle'@'127.0.0.1';
SQL
for f in Database/*.sql; do mariadb -uroot "$database" < "$f"; done

dotnet build stubs/SqlServer/SqlServer.csproj -nologo -v q -clp:ErrorsOnly
dotnet build DalsaNoServices/DalsaNoServices.csproj -nologo -v q -clp:ErrorsOnly

nohup dotnet stubs/SqlServer/bin/Debug/net10.0/SqlServer.dll --port "$sql_port" \
    --mariadb "Server=127.0.0.1;Port=3306;Database=$database;User ID=shuttle;Password=shuttle" \
    > run/sqlserver.log 2>&1 &
echo $! > run/sqlserver.pid

export MONO_IOMAP=all
# A copy of the host's exe, so that Mono reads host/'s config beside it.
cp /usr/lib/mono/4.5/fastcgi-mono-server4.exe host/fastcgi-mono-server4.exe.config run/
nohup mono run/fastcgi-mono-server4.exe /applications=/:"$top/DalsaNoServices/src" /socket=tcp:127.0.0.1:$fastcgi_port \
    > run/fastcgi.log 2>&1 &
echo $! > run/fastcgi.pid
nginx -p "$top/" -c host/nginx.conf

for i in $(seq 1 60); do
    if curl -s -o /dev/null -w '%{http_code}' "http://localhost:$web_port/AllAssignments/AllAssignments.svc/GetvehicleColors?key=start" | grep -q 200; then
        echo "services are up on http://localhost:$web_port"; exit 0
    fi
    sleep 1
done
echo "services did not start; see run/fastcgi.log" >&2; exit 1
