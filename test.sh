#!/usr/bin/env bash
# Builds zenlaFen and runs its tests (PostgreSQL up; each test makes and drops its own database).
set -euo pipefail
cd "$(dirname "$0")"
scripts/postgres.sh
rm -rf tests/results
dotnet test tests/zenlaFen.Tests --logger "trx;LogFileName=results.trx" --results-directory tests/results "$@"
