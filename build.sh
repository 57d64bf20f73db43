#!/usr/bin/env bash
# Builds everything (native clientcomm stand-in, libraries, program, stand-ins, tests) and runs the tests.
set -euo pipefail
cd "$(dirname "$0")"
export MONO_IOMAP=all
if [ -f stubs/clientcomm/clientcomm.c ]; then
  gcc -shared -fPIC -O2 -pthread -o stubs/clientcomm/libclientcomm.so stubs/clientcomm/clientcomm.c
fi
dotnet build Zaltetec.Monitoring.View.sln
dotnet test Zaltetec.Monitoring.View.sln --no-build
