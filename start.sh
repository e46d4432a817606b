#!/usr/bin/env bash
# Starts zenlaFen in the example host at http://127.0.0.1:5080 (PostgreSQL up, database created or
# updated from src/Database and stubs/Database).
set -euo pipefail
cd "$(dirname "$0")"
scripts/postgres.sh
exec dotnet run --project host --urls http://127.0.0.1:5080
