#!/usr/bin/env bash
# Builds every project and runs the tests under Mono (the README's test command).
set -eo pipefail
cd "$(dirname "$0")"
bash stubs/native/build.sh
dotnet build Installer.sln -nologo -v q
export MONO_IOMAP=all
runner=$(ls ~/.nuget/packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe)
mono "$runner" tests/bin/Debug/net48/Tests.dll -parallel none -noappdomain
