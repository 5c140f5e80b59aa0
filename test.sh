#!/usr/bin/env bash
# Builds the editor, its stand-ins, starter and the tests, then runs the tests under Mono.
# Needs a display: run it as `xvfb-run -a ./test.sh` where there is none.
set -eo pipefail
cd "$(dirname "$0")"
dotnet build tests/AVGTOOL.Tests -c Release -nologo -v quiet
cd tests/AVGTOOL.Tests/bin/Release
# A fresh home, so that what Mono keeps there from earlier runs (the file dialog's last folder,
# the registry) does not reach the tests.
HOME=$(mktemp -d) MONO_IOMAP=all mono xunit.console.exe AVGTOOL.Tests.dll -noshadow -appdomains denied -parallel none "$@"
