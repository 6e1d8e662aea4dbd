#!/usr/bin/env bash
# The start command: MariaDB with the schemas, the outside-host stand-ins on http://localhost:8901, then the program on
# http://localhost:8900 with the sample Config.json.
set -euo pipefail
cd "$(dirname "$0")/.."
export RetailCamModulesConfigDir="$PWD/002_DataManagerAPI/RetailCamModulesConfig/"

bash scripts/database.sh
dotnet build stubs/hosts/Hosts.csproj -nologo -v q
dotnet run --no-build --project stubs/hosts/Hosts.csproj &
hosts=$!
trap 'kill $hosts 2>/dev/null || true' EXIT
dotnet run --project DataManagerAPI.csproj
