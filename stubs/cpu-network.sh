#!/usr/bin/env bash
# Stand-in test network for the MK500 CPUs (devices, not rebuilt here): a bridge mk500br holding the
# PC's link-local address 169.254.10.1, whose group_fwd_mask lets LLDP through, and one network
# namespace per stand-in CPU, joined to the bridge by a veth whose inner end is eth0:
#   mk500cpu1  CPU503  169.254.10.3   sends LLDP
#   mk500cpu2  CPU502  169.254.10.2   sends LLDP
#   mk500cpu3  CPU501  169.254.10.11  sends none, has partition support: found only by its address
# Usage (as root): cpu-network.sh up   builds it afresh and starts the stand-ins in the background
#                  cpu-network.sh down takes it all down
set -euo pipefail
here=$(cd "$(dirname "$0")" && pwd)
exe=$here/CpuStandIn/bin/Debug/net48/CpuStandIn.exe

for n in 1 2 3; do
    if ip netns list | grep -qw mk500cpu$n; then
        ip netns pids mk500cpu$n | xargs -r kill
        ip netns del mk500cpu$n
    fi
done
ip link del mk500br 2>/dev/null || true
[ "${1:-up}" = down ] && exit 0

dotnet build -v q -nologo "$here/CpuStandIn/CpuStandIn.csproj"
ip link add mk500br type bridge
echo 0x4000 > /sys/class/net/mk500br/bridge/group_fwd_mask
ip addr add 169.254.10.1/16 dev mk500br
ip link set mk500br up

cpu() {    # number, MAC, address, then the stand-in's own arguments
    local ns=mk500cpu$1
    ip netns add $ns
    ip link add mk500v$1 type veth peer name eth0 netns $ns
    ip link set mk500v$1 master mk500br up
    ip -n $ns link set eth0 address $2 up
    ip -n $ns addr add $3/16 dev eth0
    ip -n $ns route add default via 169.254.10.1
    shift 3
    ip netns exec $ns mono "$exe" iface=eth0 vendor=2748 revision=258 failover=1 "$@" > /tmp/$ns.log 2>&1 &
}
cpu 1 02:00:00:00:05:03 169.254.10.3 name=CPU503 product=100503120 serial=5031 powerlink=1 partition=0 resource=Res503 lldp=1
cpu 2 02:00:00:00:05:02 169.254.10.2 name=CPU502 product=100502142 serial=5022 powerlink=0 partition=0 resource=Res502 lldp=1
cpu 3 02:00:00:00:05:01 169.254.10.11 name=CPU501 product=100501022 serial=5013 powerlink=0 partition=1 resource=Res501 lldp=0

for n in 1 2 3; do
    for i in $(seq 150); do
        grep -q '^ready' /tmp/mk500cpu$n.log && break
        sleep 0.2
    done
    grep '^ready' /tmp/mk500cpu$n.log || { cat /tmp/mk500cpu$n.log; exit 1; }
done
