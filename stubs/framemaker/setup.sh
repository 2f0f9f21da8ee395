#!/bin/sh
# Stand-in for an installed Adobe FrameMaker, for SyveTia.InstallerHelper.exe: the registry key
# HKLM\SOFTWARE\Adobe\FrameMaker\<version> whose InstallPath names <folder>, and a maker.ini there
# (an empty [Preferences] section, where there is none yet).
# Usage: stubs/framemaker/setup.sh <folder> <version>   (the machine registry is under $MONO_REGISTRY_PATH)
set -e
folder="$(realpath -m "$1")"
key="${MONO_REGISTRY_PATH:-/usr/share/.mono/registry}/LocalMachine/software/adobe/framemaker/$2"
mkdir -p "$folder" "$key"
[ -e "$folder/maker.ini" ] || printf '[Preferences]\n' > "$folder/maker.ini"
printf '<values>\n<value name="InstallPath" type="string">%s</value>\n</values>\n' "$folder" > "$key/values.xml"
