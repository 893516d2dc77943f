#!/usr/bin/env bash
# Creates a fresh MPPA database on the local PostgreSQL 15 (started if not running) and loads
# com.selvenex.services.mppa.datamodel/sql/schema.sql and seed.sql. With --if-absent an existing database is left as it is.
set -euo pipefail
cd "$(dirname "$0")/.."
. scripts/settings.env
sql=com.selvenex.services.mppa.datamodel/sql
aspg() { runuser -u postgres -- "$@"; }

pg_lsclusters -h 15 main | grep -q online || pg_ctlcluster 15 main start
aspg psql -qAt -v ON_ERROR_STOP=1 -v u="$MPPA_DB_USER" -v p="$MPPA_DB_PASSWORD" <<'SQL'
select format('create role %I login password %L', :'u', :'p')
where not exists (select 1 from pg_roles where rolname = :'u') \gexec
SQL
exists=$(echo "select 1 from pg_database where datname = :'d'" | aspg psql -qAt -v d="$MPPA_DB_NAME")
if [ "${1:-}" = "--if-absent" ] && [ "$exists" = 1 ]; then exit 0; fi
aspg dropdb --if-exists --force "$MPPA_DB_NAME"
aspg createdb -O "$MPPA_DB_USER" "$MPPA_DB_NAME"

hash=$(MPPA_ADMIN_PASSWORD="$MPPA_ADMIN_PASSWORD" python3 -c '
import base64, hashlib, os
salt = os.urandom(16)
key = hashlib.pbkdf2_hmac("sha1", os.environ["MPPA_ADMIN_PASSWORD"].encode(), salt, 1000, 32)
print(base64.b64encode(b"\0" + salt + key).decode())')
export PGPASSWORD="$MPPA_DB_PASSWORD"
for f in schema seed; do
  psql -q -v ON_ERROR_STOP=1 -h "$MPPA_DB_HOST" -p "$MPPA_DB_PORT" -U "$MPPA_DB_USER" -d "$MPPA_DB_NAME" \
    -v admin_user="$MPPA_ADMIN_USER" -v admin_password_hash="$hash" -v smtp_port="$MPPA_SMTP_PORT" -f "$sql/$f.sql"
done
