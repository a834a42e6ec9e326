#!/usr/bin/env bash
# Stand-in for the Darked update server behind https://updates.example, the maker's, which can't be had here.
# Usage: stubs/update-server.sh [FOLDER]: serves the files of FOLDER (default stubs/www) over HTTPS
# on port 443 of this machine, in the foreground. Needs root: it trusts its own certificate
# system-wide (Mono through ca-certificates-mono) and points updates.example at 127.0.0.1 in /etc/hosts.
set -e
dir=${1:-$(dirname "$0")/www}
crt=/usr/local/share/ca-certificates/updates.example.crt
key=/etc/ssl/private/updates.example.key
if [ ! -f "$crt" ]; then
  openssl req -x509 -newkey rsa:2048 -nodes -days 3650 -subj /CN=updates.example \
    -addext subjectAltName=DNS:updates.example -keyout "$key" -out "$crt" 2>/dev/null
  update-ca-certificates >/dev/null 2>&1
fi
grep -q '^127\.0\.0\.1 updates\.example$' /etc/hosts || echo '127.0.0.1 updates.example' >> /etc/hosts
cd "$dir"
exec openssl s_server -WWW -accept 443 -cert "$crt" -key "$key"
