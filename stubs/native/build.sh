#!/usr/bin/env bash
# Builds the native stand-ins into stubs/native/bin/*.so; stubs/Stubs.csproj copies them and the
# dllmap file OptionalSoftwareLibrary.dll.config next to OptionalSoftwareLibrary.dll. The mono_* calls of
# msi.c are left unresolved here: the mono process that loads the library provides them.
set -e
cd "$(dirname "$0")"
mkdir -p bin
for c in *.c; do
    gcc -shared -fPIC -O2 -Wall $(pkg-config --cflags mono-2) -o "bin/lib$(basename "$c" .c).so" "$c"
done
