#!/bin/sh
echo "firmware update tool: $*"
