#!/usr/bin/env bash
# Brings up the local PostgreSQL cluster (installing postgresql with apt-get only if it is missing)
# and makes the zenlafen login that host/appsettings.json names.
set -euo pipefail

if ! command -v pg_ctlcluster >/dev/null; then
    apt-get update -qq
    DEBIAN_FRONTEND=noninteractive apt-get install -y -qq postgresql >/dev/null
fi
if [ -z "$(pg_lsclusters -h)" ]; then
    pg_createcluster "$(ls /usr/lib/postgresql | sort -n | tail -1)" main
fi
pg_lsclusters -h | awk '$4 != "online" { print $1, $2 }' | while read -r version name; do
    pg_ctlcluster "$version" "$name" start
done
if ! su postgres -c "psql -tAc \"SELECT 1 FROM pg_roles WHERE rolname = 'zenlafen'\"" | grep -q 1; then
    su postgres -c "psql -qc \"CREATE ROLE zenlafen LOGIN CREATEDB PASSWORD 'zenlafen'\""
fi
# The tests drop their databases WITH (FORCE), which must end any background worker still in them.
su postgres -c "psql -qc 'GRANT pg_signal_backend TO zenlafen'"
