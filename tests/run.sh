#!/usr/bin/env bash
# Builds the launcher and runs the real Launcher.exe with mono against the stand-ins in stubs/, one test a job.
# Needs root (stubs/update-server.sh). Prints "N passed, N failed" and fails when a test failed.
set -u
cd "$(dirname "$0")/.."
t=$(mktemp -d); server=; passed=0; failed=0
trap '[ -z "$server" ] || kill $server; rm -rf "$t"' EXIT
dotnet build src/Launcher -o "$t/v1" >"$t/build.log" &&
  dotnet build src/Launcher -o "$t/v2" -p:Version=2.0.0.0 >>"$t/build.log" &&
  mcs stubs/Darked.cs -out:"$t/Darked.exe" || { cat "$t/build.log"; exit 1; }

# wait_for FILE TEXT: waits, with a bound, until FILE holds TEXT.
wait_for() {
  for _ in $(seq 600); do grep -qF "$2" "$1" 2>/dev/null && return; sleep 0.5; done
  return 1
}
serve() {
  bash stubs/update-server.sh "$t/www" >"$t/server.log" 2>&1 & server=$!
  wait_for "$t/server.log" ACCEPT
}
stop() { kill $server; wait $server; server=; }
# setup AVERSION BVERSION: a new install folder with the 1.0.0.0 launcher, and the files the server
# serves (their folder stays: it is the server's working folder).
setup() {
  rm -rf "$t/app" "$t/out"; mkdir -p "$t/app/bin" "$t/www"
  cp "$t/v1/Launcher.exe" "$t/app/"; cp "$t/Darked.exe" "$t/app/bin/"
  echo "$1" >"$t/www/aversion"; echo "$2" >"$t/www/bversion"; cp "$t/v2/Launcher.exe" "$t/www/download"
}
# launch [FOLDER]: runs the launcher from FOLDER (default app); the pipe ends when it and every
# launcher it restarted have ended. The bound is on the whole group, restarted launchers included.
launch() { (cd "$t/${1-app}" && timeout 600 bash -c 'mono "$0" </dev/null | cat' "$t/app/Launcher.exe" >"$t/out"); }
check() {
  if "${@:2}"; then passed=$((passed + 1)); echo "ok: $1"
  else failed=$((failed + 1)); echo "FAILED: $1"; cat "$t/out"; echo; fi
}
# has PATTERN: the output, its lines joined, matches PATTERN.
has() { tr -d '\n' <"$t/out" | grep -q "$1"; }
updated() { cmp -s "$t/app/Launcher.exe" "$t/www/download" && [ ! -e "$t/app/Launcher_old.exe" ]; }

setup 1.0.0.0 1.0.0.0; serve; launch
check "up to date" eval 'has "Checking versions..." && ! has Updating && ! has "error while updating"'

setup 2.0.0.0 1.0.0.0; launch
check "application update" has "Updating Darked application"

setup 1.0.0.0 2.0.0.0; launch
check "launcher self-update" eval 'has "Updating Darked launcher.*Checking versions" && updated'
setup 1.0.0.0 2.0.0.0; launch .
check "launcher self-update from another folder" updated

setup 1.0.0.0 1.0.0.0; stop; launch & run=$!
wait_for "$t/out" "Darked ran into an error while updating." && serve; wait $run; status=$?
# the restarted launcher got through: its "Checking versions..." and spinner end the output
check "error and retry" eval '[ $status = 0 ] && has "updating\.Checking versions\.\.\.[-/\\|]*$"'
# the download fails: the old launcher is put back and the retry updates it
setup 1.0.0.0 2.0.0.0; launch & run=$!
wait_for "$t/out" "Updating Darked launcher" && stop
wait_for "$t/out" "error while updating" && serve; wait $run
check "error and retry: download fails" updated

echo "$passed passed, $failed failed"
[ "$failed" = 0 ]
