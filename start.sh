#!/bin/bash
# Starts the site on http://127.0.0.1:8080/: the SQL Server stand-in (127.0.0.1, port SQL_PORT, default 1433, over the
# SQLite file DATABASE, default run/iERP.db, kept between starts), the equipment stand-in with one simulated device
# at 127.0.0.5 (code TL, 16 sensors, version 2.1), fastcgi-mono-server4 on 127.0.0.1:9000 and nginx.
# "./start.sh stop" stops them all.
cd "$(dirname "$0")" || exit 1
mkdir -p run/temp
[ -f run/pids ] && kill $(cat run/pids) 2>/dev/null
rm -f run/pids
[ -f run/nginx.pid ] && nginx -p "$PWD/run/" -c "$PWD/nginx.conf" -s stop 2>/dev/null
[ "$1" = stop ] && exit 0
dotnet build iERP.slnx -nologo -v q >run/build.log || { cat run/build.log; exit 1; }
mono stubs/SqlServer/bin/Debug/net48/SqlServer.exe Database/Schema.sql "${DATABASE:-run/iERP.db}" "${SQL_PORT:-1433}" >run/sqlserver.log 2>&1 &
echo $! >>run/pids
until grep -q listening run/sqlserver.log; do sleep 0.5; kill -0 "$(tail -1 run/pids)" 2>/dev/null || { cat run/sqlserver.log; exit 1; }; done
mono stubs/Equipment/bin/Debug/net48/Equipment.exe "Data Source=127.0.0.1,${SQL_PORT:-1433};Initial Catalog=iERP;User Id=sa;Password=iERP" 127.0.0.5=TL,16,2.1 >run/equipment.log 2>&1 &
echo $! >>run/pids
fastcgi-mono-server4 /applications=/:"$PWD/Web/" /socket=tcp:127.0.0.1:9000 >run/fastcgi.log 2>&1 &
echo $! >>run/pids
nginx -p "$PWD/run/" -c "$PWD/nginx.conf" || exit 1
for i in $(seq 120); do curl -s -o /dev/null -m 60 http://127.0.0.1:8080/default.aspx && { echo "Started: http://127.0.0.1:8080/default.aspx"; exit 0; }; sleep 1; done
echo "The site did not answer"; exit 1
