#!/bin/bash
# Runs a command inside the project's own network namespace "ebsfinder", made here once: a veth
# pair whose end veth0 carries this host's address 10.77.0.1, the stations' addresses from
# stubs/stations.txt and tests/*/stations.txt, and the default route. EBSFinder, the base-station
# stand-in and the tests broadcast and multicast only there, never on this machine's interfaces.
set -e
ns=ebsfinder
root=$(cd "$(dirname "$0")/.." && pwd)
if ! ip netns list | grep -qw "$ns"; then
    ip netns add "$ns"
    ip -n "$ns" link set lo up
    ip -n "$ns" link add veth0 type veth peer name veth1
    ip -n "$ns" link set veth1 up
    ip -n "$ns" link set veth0 up
    ip -n "$ns" addr add 10.77.0.1/24 dev veth0
    ip -n "$ns" route add default dev veth0
fi
for ip in $(grep -hv '^#' "$root"/stubs/stations.txt "$root"/tests/*/stations.txt 2>/dev/null | cut -d';' -f5); do
    ip -n "$ns" addr add "$ip/32" dev veth0 2>/dev/null || true
done
exec ip netns exec "$ns" "$@"
