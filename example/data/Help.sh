#!/bin/sh
# Stands in for the installed help program.
echo "help program started $*"
