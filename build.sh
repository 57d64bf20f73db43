#!/usr/bin/env bash
# Builds everything (libraries, program, stand-ins incl. the native clientcomm one, tests) and runs the tests.
set -euo pipefail
cd "$(dirname "$0")"
dotnet build Zaltetec.Monitoring.View.sln
# Mono reads the program's Windows paths (StartupPath + "\\AdapterConfig.xml") as on Windows.
export MONO_IOMAP=all
dotnet test Zaltetec.Monitoring.View.sln --no-build
