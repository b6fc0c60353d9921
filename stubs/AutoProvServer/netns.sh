#!/bin/sh
# Runs the auto-provisioning stand-in and a command in a network namespace of their own (as root):
#   sh stubs/AutoProvServer/netns.sh <AutoProvServer.dll> <server name> <command> [arguments...]
# ("- -" in place of the stand-in and its server name: the command alone).
# The namespace has its loopback and one link (cyt0, 10.88.0.2/24, its gateway 10.88.0.1 on the link's other end),
# so the command sees one network, and the multicast it sends stays on this machine. Namespace and link end with
# the command.
[ "$(id -u)" = 0 ] || { echo "netns.sh: needs root" >&2; exit 2; }
[ -n "$CYTEREN_NETNS" ] || exec env CYTEREN_NETNS=1 unshare --net --mount sh "$0" "$@"
set -e
mount -t sysfs sysfs /sys   # /sys/class/net of this namespace
ip link set lo up
ip link add cyt0 type veth peer name cyt1
ip addr add 10.88.0.2/24 dev cyt0
ip link set cyt1 up
ip link set cyt0 up
ip route add default via 10.88.0.1 dev cyt0
server=$1 name=$2
shift 2
[ "$server" != - ] || exec "$@"   # no stand-in: a network without a provisioning server
log=$(mktemp)
dotnet "$server" "$name" >"$log" 2>&1 &
pid=$!
trap 'kill $pid; cat "$log" >&2; rm -f "$log"' EXIT
while ! grep -q "^Auto-provisioning on" "$log"; do
  kill -0 $pid 2>/dev/null || exit 1
  sleep 0.1
done
"$@"
