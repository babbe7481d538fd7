#!/usr/bin/env bash
# Stand-in for the shop's Wi-Fi LAN: a network namespace "pocket" with a veth pair inside it, the device end
# wlan0 (10.210.0.2/24) and the Ellevik server end ellevik0 (10.210.0.1/24). The host name resolves to the
# device's address there (ip netns exec lays /etc/netns/pocket/hosts over /etc/hosts). Nothing leaves it.
# Usage: stubs/Network/pocket.sh [command...]   (makes the namespace if needed, then runs the command in it)
set -e
if ! ip netns list | grep -qw pocket; then
    ip netns add pocket
    ip -n pocket link add wlan0 type veth peer name ellevik0
    ip -n pocket addr add 10.210.0.2/24 brd + dev wlan0
    ip -n pocket addr add 10.210.0.1/24 brd + dev ellevik0
    ip -n pocket link set lo up
    ip -n pocket link set wlan0 up
    ip -n pocket link set ellevik0 up
fi
mkdir -p /etc/netns/pocket
printf '127.0.0.1 localhost\n10.210.0.2 %s\n' "$(hostname)" > /etc/netns/pocket/hosts
if [ $# -gt 0 ]; then exec ip netns exec pocket "$@"; fi
