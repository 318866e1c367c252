#!/usr/bin/env bash
# Starts B2BPanel on this machine with what it needs from stubs/: the SQL Server stand-in on
# 127.0.0.1 with a database B2B made from src/B2BPanel.sql, and B2BPanel.exe.config pointing at it.
set -euo pipefail
cd "$(dirname "$0")/.."
PORT="${B2B_SQL_PORT:-14330}"
VERI="${B2B_SQL_VERI:-$HOME/.b2bpanel-sql}"

dotnet build stubs/SqlServer -c Release -v q
dotnet build src/B2BPanel.csproj -v q
mkdir -p "$VERI"

dotnet stubs/SqlServer/bin/Release/net10.0/SqlServer.dll --port "$PORT" --data "$VERI" > "$VERI/sunucu.log" 2>&1 &
SUNUCU=$!
trap 'kill $SUNUCU' EXIT
until grep -q "Listening on" "$VERI/sunucu.log"; do sleep 0.2; done

CFG=src/bin/Debug/net48/B2BPanel.exe.config
sed -i "s/key=\"SqlServer\" value=\"[^\"]*\"/key=\"SqlServer\" value=\"127.0.0.1,$PORT\"/" "$CFG"

if [ ! -f "$VERI/B2B.db" ]; then
    csharp -r:System.Data.dll -e "
var sunucu = \"Data Source=127.0.0.1,$PORT;User ID=b2b;Password=b2b;Initial Catalog=\";
using (var con = new System.Data.SqlClient.SqlConnection(sunucu + \"master\")) { con.Open(); new System.Data.SqlClient.SqlCommand(\"CREATE DATABASE B2B\", con).ExecuteNonQuery(); }
using (var con = new System.Data.SqlClient.SqlConnection(sunucu + \"B2B\")) { con.Open(); new System.Data.SqlClient.SqlCommand(System.IO.File.ReadAllText(\"src/B2BPanel.sql\"), con).ExecuteNonQuery(); }"
fi

AYAR="${XDG_DATA_HOME:-$HOME/.local/share}/B2BPanel/ayarlar.json"
if [ ! -f "$AYAR" ]; then
    mkdir -p "$(dirname "$AYAR")"
    echo '{ "DbAdi": "B2B" }' > "$AYAR"
fi

if [ -n "${DISPLAY:-}" ]; then
    mono src/bin/Debug/net48/B2BPanel.exe
else
    xvfb-run -a -s "-screen 0 1280x800x24" mono src/bin/Debug/net48/B2BPanel.exe
fi
