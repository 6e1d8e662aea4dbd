#!/usr/bin/env bash
# The start command: MariaDB with the schemas, the outside-host stand-ins on http://localhost:8901, S3 (moto_server) on
# http://localhost:8902, then the program on http://localhost:8900 with the sample Config.json.
set -euo pipefail
cd "$(dirname "$0")/.."
export RetailCamModulesConfigDir="$PWD/002_DataManagerAPI/RetailCamModulesConfig/"
# The Presto client names the session's user after USER (or USERNAME) and refuses to start without one.
export USER="${USER:-$(id -un)}"

bash scripts/database.sh
dotnet build stubs/hosts/Hosts.csproj -nologo -v q
dotnet run --no-build --project stubs/hosts/Hosts.csproj &
hosts=$!
# S3 for MinIOService: moto_server on localhost:8902 (Config.json's MinIOEndpoint), unless one already answers there.
moto=""
if ! curl -s -o /dev/null http://127.0.0.1:8902/; then
    moto_server -H 127.0.0.1 -p 8902 >/dev/null 2>&1 &
    moto=$!
fi
trap 'kill $hosts $moto 2>/dev/null || true' EXIT
dotnet run --project DataManagerAPI.csproj
