#!/usr/bin/env bash
# Stand-in for a physical glucose meter on a serial port, used for local runs and tests.
#   eval "$(stubs/MeterSimulator/start-meter.sh <meterFile> [--silent] [--bad-crc])"
#   stubs/MeterSimulator/start-meter.sh stop
# Starts socat (a pty pair) and the simulator in the background, their pids in $METER_DIR/pids,
# writes the "Silabser" port into Mono's registry under $MONO_REGISTRY_PATH, and prints on stdout
# the export lines the program (or a test run) needs. Logs go to $METER_DIR/*.log and stderr.
set -euo pipefail
HERE="$(cd "$(dirname "${BASH_SOURCE[0]}")" && pwd)"
DIR="${METER_DIR:-/tmp/meter-sim}"
BUILD="$HERE/build"
REG="${MONO_REGISTRY_PATH:-$DIR/registry}"

stop() {
    [ -f "$DIR/pids" ] || return 0
    for pid in $(cat "$DIR/pids"); do kill "$pid" 2>/dev/null || true; done
    # socat removes its links when it exits: wait for that, so a new socat's links survive.
    for _ in $(seq 30); do [ -e "$DIR/ttyMeter" ] || [ -e "$DIR/ttySim" ] || break; sleep 0.1; done
    rm -f "$DIR/pids"
}
[ "${1:-}" = "stop" ] && { stop; exit 0; }
[ $# -ge 1 ] || { echo "usage: $0 <meterFile> [--silent] [--bad-crc] | $0 stop" >&2; exit 2; }
METER="$(realpath "$1")"; shift
stop
mkdir -p "$DIR" "$BUILD"

[ -f "$BUILD/ptyshim.so" ] || gcc -shared -fPIC -o "$BUILD/ptyshim.so" "$HERE/ptyshim.c" -ldl
dotnet build "$HERE/MeterSimulator.csproj" -nologo -v q >"$DIR/build.log" 2>&1 ||
    { cat "$DIR/build.log" >&2; exit 1; }

rm -f "$DIR/ttyMeter" "$DIR/ttySim"
socat -d pty,raw,echo=0,link="$DIR/ttyMeter" pty,raw,echo=0,link="$DIR/ttySim" </dev/null >"$DIR/socat.log" 2>&1 &
echo $! >"$DIR/pids"
for _ in $(seq 50); do [ -e "$DIR/ttyMeter" ] && [ -e "$DIR/ttySim" ] && break; sleep 0.1; done

# Mono keeps HKLM as $MONO_REGISTRY_PATH/LocalMachine/<lower-case key path>/values.xml.
KEY="$REG/LocalMachine/hardware/devicemap/serialcomm"
mkdir -p "$KEY"
printf '<values>\n<value name="\\Device\\Silabser0"\ntype="string">%s</value>\n</values>\n' "$DIR/ttyMeter" >"$KEY/values.xml"

dotnet "$HERE/bin/Debug/net10.0/MeterSimulator.dll" "$DIR/ttySim" "$METER" "$@" </dev/null >"$DIR/simulator.log" 2>&1 &
echo $! >>"$DIR/pids"
for _ in $(seq 100); do grep -q "MeterSimulator ready" "$DIR/simulator.log" && break; sleep 0.1; done
grep -q "MeterSimulator ready" "$DIR/simulator.log" || { cat "$DIR/simulator.log" >&2; stop; exit 1; }

echo "meter on $DIR/ttyMeter (pids in $DIR/pids; stop with: $0 stop)" >&2
echo "export LD_PRELOAD=$BUILD/ptyshim.so"
echo "export MONO_REGISTRY_PATH=$REG"
echo "export METER_PORT=$DIR/ttyMeter"
