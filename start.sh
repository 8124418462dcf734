#!/usr/bin/env bash
# Builds the services and hosts them the way IIS does: Mono's ASP.NET FastCGI host behind nginx,
# on http://127.0.0.1:8080. `./start.sh stop` stops them.
set -e
cd "$(dirname "$0")"
top=$(pwd)
mkdir -p run

stop() {
    [ -f run/nginx.pid ] && nginx -p "$top/" -c host/nginx.conf -s stop 2>/dev/null || true
    [ -f run/fastcgi.pid ] && kill "$(cat run/fastcgi.pid)" 2>/dev/null || true
    rm -f run/fastcgi.pid
}
if [ "${1:-}" = "stop" ]; then stop; exit 0; fi
stop

dotnet build 004_DalsaNoServices/DalsaNoServices.csproj -nologo -v q -clp:ErrorsOnly

export MONO_IOMAP=all
nohup fastcgi-mono-server4 /applications=/:"$top/004_DalsaNoServices/src" /socket=tcp:127.0.0.1:9000 \
    > run/fastcgi.log 2>&1 &
echo $! > run/fastcgi.pid
nginx -p "$top/" -c host/nginx.conf

for i in $(seq 1 60); do
    if curl -s -o /dev/null -w '%{http_code}' "http://127.0.0.1:8080/UserAccount/UserAccount.svc/GetLocationCategory?CompanyId=0&Status=0" | grep -q 200; then
        echo "services are up on http://127.0.0.1:8080"; exit 0
    fi
    sleep 1
done
echo "services did not start; see run/fastcgi.log" >&2; exit 1
