#!/usr/bin/env bash
# Starts prosody for the chat jobs on 127.0.0.1:5222 with the users in users.txt (user, password), as root or not.
# Data, a self-signed certificate for 127.0.0.1 and the log go to $PROSODY_DATA (default /tmp/cyteren-prosody);
# a server this script started before is stopped first.
set -euo pipefail
here="$(cd "$(dirname "$0")" && pwd)"
export PROSODY_DATA="${PROSODY_DATA:-/tmp/cyteren-prosody}" PROSODY_MODULES="$here"
mkdir -p "$PROSODY_DATA"
if [ -f "$PROSODY_DATA/prosody.pid" ]; then kill "$(cat "$PROSODY_DATA/prosody.pid")" 2>/dev/null && sleep 1 || true; fi
[ -f "$PROSODY_DATA/xmpp.crt" ] || openssl req -x509 -newkey rsa:2048 -nodes -days 3650 -subj /CN=127.0.0.1 \
  -addext subjectAltName=IP:127.0.0.1 -keyout "$PROSODY_DATA/xmpp.key" -out "$PROSODY_DATA/xmpp.crt" 2>/dev/null
while read -r user password; do
  prosodyctl --config "$here/prosody.cfg.lua" register "$user" 127.0.0.1 "$password" >/dev/null
done < "$here/users.txt"
nohup prosody --config "$here/prosody.cfg.lua" >"$PROSODY_DATA/prosody.out" 2>&1 &
echo $! >"$PROSODY_DATA/prosody.pid"
for _ in $(seq 50); do
  (exec 3<>/dev/tcp/127.0.0.1/5222) 2>/dev/null && kill -0 "$(cat "$PROSODY_DATA/prosody.pid")" && exit 0
  sleep 0.2
done
echo "prosody did not start, see $PROSODY_DATA/prosody.out and prosody.log" >&2
exit 1
