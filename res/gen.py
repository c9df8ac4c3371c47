#!/usr/bin/env python3
"""Placeholder generator: writes the game's resources (see README)."""
import os, sys
out = sys.argv[1]
for d in ("embed", "sound"):
    os.makedirs(os.path.join(out, d), exist_ok=True)
open(os.path.join(out, "embed", "boot.txt"), "wb").write(b"\x00\x02ab")
open(os.path.join(out, "stamp"), "w").write("ok")
