#!/bin/bash
# Builds the program, its stand-ins and the tests, then runs the tests under Mono (and Xvfb when there is no display).
set -e
cd "$(dirname "$0")/.."
dotnet build tests/Ixnelix.Tests.csproj -nologo -v q
RUNNER="${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net472/xunit.console.exe"
X=""
[ -z "$DISPLAY" ] && X="xvfb-run -a"
export MONO_IOMAP=all
export XDG_CONFIG_HOME="${XDG_CONFIG_HOME_FOR_TESTS:-$(mktemp -d)}"
timeout 2400 $X mono "$RUNNER" tests/bin/Debug/Ixnelix.Tests.dll -parallel none -noshadow "$@"
