#!/bin/sh
# Stands in for an installed program: prints its path and arguments.
echo "started $0 $*"
