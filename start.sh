#!/bin/bash
# Starts the add-in in the Outlook stand-in (stubs/OutlookHost) under Mono.
#   ./start.sh [mail folder]     (default: stubs/mail, the example mails)
# The host shows the folder's .eml files as its inbox. The add-in's GnuPG path setting is written
# for this machine (the gpg found on PATH) when it is unset; under no display the host runs in
# xvfb-run.
set -eu
cd "$(dirname "$0")"
mails="$(realpath "${1:-stubs/mail}")"
exe=stubs/OutlookHost/bin/Debug/net48/OutlookHost.exe
[ -f "$exe" ] || dotnet build stubs/OutlookHost/OutlookHost.csproj -v q -nologo
export MONO_IOMAP=all
run=(mono "$exe" --gpg-path "$(command -v gpg)" "$mails")
if [ -z "${DISPLAY:-}" ]; then
  run=(xvfb-run -a "${run[@]}")
fi
exec "${run[@]}"
