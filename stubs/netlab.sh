#!/usr/bin/env bash
# The test lab: runs CMD inside a small network of namespaces, so that every address the
# diagnostics reach is one of the project's own test hosts and nothing leaves this machine.
#   knet-app  198.51.100.2/24, default gateway 198.51.100.1: where CMD runs
#   knet-gw   198.51.100.1 <-> 203.0.113.254, forwarding: the router (MTU 1400 on the far link)
#   knet-far  203.0.113.1, default route via 203.0.113.254: the outside world (FarHost.cs)
# In knet-app every name the program contacts resolves to 203.0.113.1 and the DNS server is
# 203.0.113.1; stubs/bin (ipconfig, explorer.exe stand-ins) comes first on PATH; Mono trusts a fresh
# certificate for FarHost's api.ipify.org (a store of the lab's own, through XDG_CONFIG_HOME); Mono's machine
# registry is the lab's own too (MONO_REGISTRY_PATH), so tests may set keys in it; and CMD runs in
# the caller's working directory (also in KNET_LAB_DIR), where drivers/etc/hosts is made to be the
# lab's hosts file (Mono gives ConnectivityService an empty system folder, so it reads that relative path).
# Usage (as root): stubs/netlab.sh CMD [ARG...]    Exit code: CMD's.
set -euo pipefail

if [ "$#" -eq 0 ]; then
    echo "usage: $0 CMD [ARG...]" >&2
    exit 2
fi

stubs=$(cd "$(dirname "${BASH_SOURCE[0]}")" && pwd)
root=$(dirname "$stubs")
work=/tmp/knet-lab
made_drivers=

cleanup() {
    [ -n "$made_drivers" ] && rm -rf drivers
    for ns in knet-app knet-gw knet-far; do
        ip netns pids "$ns" 2>/dev/null | xargs -r kill 2>/dev/null || true
        ip netns del "$ns" 2>/dev/null || true
    done
    rm -rf /etc/netns/knet-app
}

# Start clean, also after a run that was killed.
cleanup
trap cleanup EXIT
mkdir -p "$work"

for ns in knet-app knet-gw knet-far; do
    ip netns add "$ns"
    ip -n "$ns" link set lo up
done

ip -n knet-app link add eth0 type veth peer name app0 netns knet-gw
ip -n knet-far link add eth0 type veth peer name far0 netns knet-gw

ip -n knet-app addr add 198.51.100.2/24 dev eth0
ip -n knet-app link set eth0 up
ip -n knet-app route add default via 198.51.100.1

ip -n knet-gw addr add 198.51.100.1/24 dev app0
ip -n knet-gw addr add 203.0.113.254/24 dev far0
ip -n knet-gw link set app0 up
ip -n knet-gw link set far0 up
ip netns exec knet-gw sysctl -qw net.ipv4.ip_forward=1
ip netns exec knet-gw sysctl -qw net.ipv4.icmp_ratelimit=0

ip -n knet-far addr add 203.0.113.1/24 dev eth0
ip -n knet-far link set eth0 up
# A path MTU below the app side's 1500, for the MTU Test to find.
ip -n knet-gw link set far0 mtu 1400
ip -n knet-far link set eth0 mtu 1400
ip -n knet-far route add default via 203.0.113.254

# Names and DNS server inside knet-app (ip netns exec mounts these over /etc/hosts and /etc/resolv.conf).
stun_names=$(grep -o '"stun[^":]*' "$root/src/Services/StunService.cs" | tr -d '"' | sort -u | tr '\n' ' ')
mkdir -p /etc/netns/knet-app
cat > /etc/netns/knet-app/hosts <<EOF
127.0.0.1 localhost
198.51.100.2 knet-app
203.0.113.1 google.com www.google.com microsoft.com tcp-target.example mtu-target.example api.ipify.org $stun_names
EOF
echo "nameserver 203.0.113.1" > /etc/netns/knet-app/resolv.conf

# A fresh certificate for FarHost's HTTPS, trusted only by CMD, never by the machine's own store.
# Mono reads PKCS#12 with these older ciphers only.
rm -rf "$work/config" "$work/registry"
openssl req -x509 -newkey rsa:2048 -nodes -days 2 -subj /CN=api.ipify.org -addext subjectAltName=DNS:api.ipify.org \
    -keyout "$work/key.pem" -out "$work/cert.pem" 2>/dev/null
openssl pkcs12 -export -in "$work/cert.pem" -inkey "$work/key.pem" -out "$work/farhost.p12" -passout pass: \
    -keypbe PBE-SHA1-3DES -certpbe PBE-SHA1-3DES -macalg sha1
XDG_CONFIG_HOME="$work/config" cert-sync --quiet --user "$work/cert.pem"

# The outside-world stand-in.
mcs -nologo -out:"$work/FarHost.exe" "$stubs/FarHost.cs"
ip netns exec knet-far mono "$work/FarHost.exe" "$work/farhost.p12" /etc/netns/knet-app/hosts > "$work/farhost.log" 2>&1 &
for _ in $(seq 50); do
    grep -q ready "$work/farhost.log" 2>/dev/null && break
    sleep 0.1
done
grep -q ready "$work/farhost.log" || { echo "netlab: FarHost did not start" >&2; cat "$work/farhost.log" >&2; exit 1; }

if [ ! -e drivers ] || [ "$(readlink drivers/etc/hosts)" = /etc/hosts ]; then
    mkdir -p drivers/etc
    ln -sfn /etc/hosts drivers/etc/hosts
    made_drivers=1
fi

set +e
ip netns exec knet-app env -u http_proxy -u https_proxy -u HTTP_PROXY -u HTTPS_PROXY -u no_proxy -u NO_PROXY \
    PATH="$stubs/bin:$PATH" XDG_CONFIG_HOME="$work/config" MONO_REGISTRY_PATH="$work/registry" KNET_LAB_DIR="$PWD" DOTNET_CLI_TELEMETRY_OPTOUT=1 DOTNET_NOLOGO=1 "$@"
status=$?
set -e
exit "$status"
