#!/bin/sh
# ./run.sh test    installs what is missing, builds both parts and runs the tests
# ./run.sh start   builds 001_Update and opens the update screen (アップデート画面)
set -e
cd "$(dirname "$0")"
root=$PWD
export LANG=C.UTF-8 MONO_IOMAP=all

packages="mono-devel libmono-system-windows-forms4.0-cil libmono-i18n4.0-all libmono-sqlite4.0-cil xvfb xauth sqlite3 gcc fonts-ipafont-gothic"
if ! dpkg -s $packages >/dev/null 2>&1; then
	apt-get update
	DEBIAN_FRONTEND=noninteractive apt-get install -y $packages
fi

# Runs the command on the display that is set, or under Xvfb where none is.
gui() {
	if [ -n "$DISPLAY" ]; then "$@"; else xvfb-run -a -s "-screen 0 1024x768x24" "$@"; fi
}

case "$1" in
test)
	gui dotnet test tests/Tests.csproj
	;;
start)
	dotnet build 001_Update/Update.csproj
	dotnet build 002_Search/example/Example.csproj
	cd 001_Update/bin
	[ -f Radiology.db ] || sqlite3 Radiology.db < Radiology.sql
	# Absolute paths, so that Search's example reads the same database and GETA from anywhere.
	sed -i -e "s|^ConnectionString=Data Source=|&$PWD/|" -e "s|^GetaAbsolutePath=.*|GetaAbsolutePath=$root/stubs/geta|" Radiology.ini
	gui mono Update.exe
	;;
*)
	echo "usage: $0 test|start" >&2
	exit 2
	;;
esac
