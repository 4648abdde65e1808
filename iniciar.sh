#!/usr/bin/env bash
# Inicia SistemaCtrlDoctos en http://127.0.0.1:8080/: PostgreSQL (con esquema y datos si falta la base),
# el sustituto de correo, fastcgi-mono-server4 y nginx. Con "pruebas" además corre las pruebas sobre una base nueva.
set -e
cd "$(dirname "$0")"
mkdir -p /tmp/ctrldoctos
ln -sfn "$PWD/src" /tmp/ctrldoctos/sitio
pg_ctlcluster 15 main start 2>/dev/null || true
consulta() { runuser -u postgres -- psql -qtA -v ON_ERROR_STOP=1 -c "$1"; }
crear_bd() {
    consulta "CREATE DATABASE $1 OWNER ctrldoctos"
    PGPASSWORD=ctrldoctos psql -q -h 127.0.0.1 -U ctrldoctos -d "$1" -v ON_ERROR_STOP=1 -f src/App_Data/ControlDocumentos.sql
}
[ -n "$(consulta "SELECT 1 FROM pg_roles WHERE rolname = 'ctrldoctos'")" ] || consulta "CREATE ROLE ctrldoctos LOGIN PASSWORD 'ctrldoctos'"
[ -n "$(consulta "SELECT 1 FROM pg_database WHERE datname = 'control_documentos'")" ] || crear_bd control_documentos
dotnet build src -nologo -v q
pkill -f "smtpd -n -c DebuggingServer|fastcgi-mono-server4" || true
nginx -p /tmp/ctrldoctos/ -c "$PWD/nginx.conf" -s stop 2>/dev/null && sleep 1 || true
# Sustituto de correo: escribe cada correo que recibe en /tmp/ctrldoctos/correo.log
nohup python3 -m smtpd -n -c DebuggingServer 127.0.0.1:2525 > /tmp/ctrldoctos/correo.log 2>&1 &
nohup fastcgi-mono-server4 /applications=/:"$PWD/src" /socket=tcp:127.0.0.1:9123 > /tmp/ctrldoctos/mono.log 2>&1 &
nginx -p /tmp/ctrldoctos/ -c "$PWD/nginx.conf"
for i in $(seq 60); do curl -sf -o /dev/null http://127.0.0.1:8080/Default.aspx && break; sleep 2; done
echo "Sitio en http://127.0.0.1:8080/ (usuario: admin, contraseña: admin123)"
if [ "$1" = pruebas ]; then
    consulta "DROP DATABASE IF EXISTS control_documentos_pruebas"
    crear_bd control_documentos_pruebas
    dotnet test tests
fi
