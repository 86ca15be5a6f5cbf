#!/usr/bin/env bash
# The test command: builds the solution (with the stand-ins that the tests start) and the pty shim
# of the meter stand-in, then runs every test under Mono and Xvfb with the shim preloaded and
# Mono's registry in a fresh folder.
set -euo pipefail
cd "$(dirname "$0")/.."
mkdir -p stubs/MeterSimulator/build
gcc -shared -fPIC -o stubs/MeterSimulator/build/ptyshim.so stubs/MeterSimulator/ptyshim.c -ldl
export TZ=UTC MONO_IOMAP=all MONO_REGISTRY_PATH="$(mktemp -d)" LD_PRELOAD="$PWD/stubs/MeterSimulator/build/ptyshim.so"
dotnet build ZalbeDex.UploadMeterData.slnx
xvfb-run -a dotnet test ZalbeDex.UploadMeterData.slnx --no-build "$@"
