#!/usr/bin/env bash
# Starts the program under Mono (through stubs/SerialHost) beside its stand-ins: the cloud stand-in
# on 127.0.0.1:$CLOUD_PORT (users in stubs/CloudServer/data.json) and a simulated meter on a pty
# (stubs/MeterSimulator/meter-sure.json, or the meter file given). Uses xvfb-run without a display.
#   ./start.sh [meterFile] [--silent|--bad-crc]
set -euo pipefail
cd "$(dirname "$0")"
export TZ=UTC MONO_IOMAP=all
OUT=src/bin/Debug/net48
PORT="${CLOUD_PORT:-18086}"
XVFB=""
[ -n "${DISPLAY:-}" ] || XVFB="xvfb-run -a -s -screen\ 0\ 1280x800x24"
dotnet build ZalbeDex.UploadMeterData.slnx -nologo -v q

dotnet stubs/CloudServer/bin/Debug/net10.0/CloudServer.dll "$PORT" stubs/CloudServer/data.json &
CLOUD=$!
trap 'kill $CLOUD 2>/dev/null; stubs/MeterSimulator/start-meter.sh stop' EXIT
env_lines=$(stubs/MeterSimulator/start-meter.sh "${1:-stubs/MeterSimulator/meter-sure.json}" "${@:2}")
eval "$env_lines"

# The program writes Config/AppConfig.json with its defaults on its first start; then its server
# settings are pointed at the cloud stand-in.
CONFIG="$OUT/Config/AppConfig.json"
if [ ! -f "$CONFIG" ]; then
    timeout 60 xvfb-run -a mono "$OUT/ZalbeDex.UploadMeterData.exe" >/dev/null 2>&1 &
    FIRST=$!
    for _ in $(seq 300); do [ -s "$CONFIG" ] && break; sleep 0.2; done
    sleep 1
    pkill -f "mono $OUT/ZalbeDex.UploadMeterData.exe" || true
    wait $FIRST || true
fi
python3 - "$CONFIG" "http://127.0.0.1:$PORT" <<'PY'
import json, sys
path, url = sys.argv[1:3]
config = json.load(open(path, encoding="utf-8-sig"))
config["ServerConfig"].update(AuthUrl=url, DataUrl=url)
json.dump(config, open(path, "w", encoding="utf-8"), indent=2, ensure_ascii=False)
PY

eval $XVFB mono stubs/SerialHost/bin/Debug/net48/SerialHost.exe "$OUT/ZalbeDex.UploadMeterData.exe"
