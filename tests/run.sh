#!/bin/bash
# Builds and runs every test: on a 240x320 portrait screen, then the landscape ones on 320x240.
set -euo pipefail
cd "$(dirname "$0")/.."
export MONO_IOMAP=all
xvfb-run -a -s "-screen 0 240x320x24" dotnet test tests/Bionic.Tests --filter "Category!=Landscape"
xvfb-run -a -s "-screen 0 320x240x24" dotnet test tests/Bionic.Tests --no-build --filter "Category=Landscape"
