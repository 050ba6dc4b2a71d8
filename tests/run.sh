#!/usr/bin/env bash
# Builds everything and runs the tests under Xvfb (see README).
set -euo pipefail
cd "$(dirname "$0")/.."
dotnet build tests/Tests.csproj -c Release -nologo -v q
export MONO_IOMAP=all
xvfb-run -a -s "-screen 0 1280x1024x24 -noreset" mono ~/.nuget/packages/xunit.runner.console/2.9.3/tools/net472/xunit.console.exe \
  tests/bin/Release/net48/Tests.dll -noshadow -parallel none "$@"
