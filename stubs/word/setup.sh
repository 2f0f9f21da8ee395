#!/bin/sh
# Stand-in for an installed Microsoft Word, for wwMenu_Helper.exe: the two registry entries that
# WordGlobalStartupPath reads (HKCR\Word.Document\CurVer and HKCR\<its value>\shell\Open\command)
# naming <word-folder>/WINWORD.EXE, the STARTUP folder beside it, and <word-folder>/WINWORD, a copy
# of sleep: start it ("<word-folder>/WINWORD" 600 &) and Word counts as running.
# Usage: stubs/word/setup.sh <word-folder>   (the machine registry is under $MONO_REGISTRY_PATH)
set -e
word="$(realpath -m "$1")"
classes="${MONO_REGISTRY_PATH:-/usr/share/.mono/registry}/ClassesRoot"
mkdir -p "$word/STARTUP" "$classes/word.document/curver" "$classes/word.document.16/shell/open/command"
cp /bin/sleep "$word/WINWORD"
printf '<values>\n<value name="" type="string">%s</value>\n</values>\n' "Word.Document.16" \
    > "$classes/word.document/curver/values.xml"
printf '<values>\n<value name="" type="string">&quot;%s/WINWORD.EXE&quot; /n</value>\n</values>\n' "$word" \
    > "$classes/word.document.16/shell/open/command/values.xml"
