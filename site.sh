#!/usr/bin/env bash
# ./site.sh setup   installs what the site needs (Debian and npm packages), builds it, creates and loads the database
# ./site.sh start   starts PostgreSQL, the site on fastcgi-mono-server4 and nginx on http://127.0.0.1:8080/
# ./site.sh stop    stops them
# ./site.sh test    setup, start, the tests, stop
set -euo pipefail
cd "$(dirname "$0")"
cluster() { pg_ctlcluster "$(pg_lsclusters -h | awk 'NR==1{print $1}')" main "$1"; }
case "${1:-}" in
setup)
    apt-get update
    DEBIAN_FRONTEND=noninteractive apt-get install -y mono-devel mono-fastcgi-server4 nginx-light postgresql curl
    (cd src && npm install --no-audit --no-fund)
    dotnet build src/App.csproj
    cluster start || true
    su postgres -c "psql -q -v ON_ERROR_STOP=1" <<'SQL'
DROP DATABASE IF EXISTS college;
DROP ROLE IF EXISTS college;
CREATE ROLE college LOGIN PASSWORD 'college';
CREATE DATABASE college OWNER college;
SQL
    PGPASSWORD=college psql -q -v ON_ERROR_STOP=1 -h localhost -U college college -f src/App_Data/schema.sql ;;
start)
    cluster start || true
    fastcgi-mono-server4 /applications=/:"$PWD/src" /socket=tcp:127.0.0.1:9000 > .mono.log 2>&1 &
    echo $! > .mono.pid
    nginx -p "$PWD/" -c "$PWD/nginx.conf" > .nginx.log 2>&1 || { cat .nginx.log; exit 1; }
    for i in $(seq 90); do curl -sf -o /dev/null http://127.0.0.1:8080/Default.aspx && break; sleep 2; done
    echo "Open http://127.0.0.1:8080/" ;;
stop)
    nginx -p "$PWD/" -c "$PWD/nginx.conf" -s stop || true
    kill "$(cat .mono.pid)" || true
    cluster stop || true ;;
test)
    "$0" setup
    trap '"$0" stop' EXIT
    "$0" start
    dotnet test tests ;;
*)
    sed -n '2,5p' "$0"; exit 2 ;;
esac
