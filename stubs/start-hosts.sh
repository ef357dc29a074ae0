#!/bin/bash
# Starts the stand-ins for the agent's hosts in the background, on 127.0.0.1:
#   the management server (ManagementServer.exe, ports 80, 8080, 9000),
#   the FTP server (Debian's pyftpdlib, port 21, serving <data>/ftp),
#   the SFTP server (Debian's OpenSSH, port 22, user taltevik).
# Usage: stubs/start-hosts.sh <data folder>   (build the solution first; run as root)
# Their process ids are kept in <data>/hosts.pid; stop them with: kill $(cat <data>/hosts.pid)
set -e
here="$(cd "$(dirname "$0")" && pwd)"
data="$(mkdir -p "$1" && cd "$1" && pwd)"
mkdir -p "$data/ftp"
: > "$data/hosts.pid"

mono "$here/ManagementServer/bin/Debug/net48/ManagementServer.exe" "$data" > "$data/server.out" 2>&1 &
echo $! >> "$data/hosts.pid"

/usr/bin/python3 -m pyftpdlib -i 127.0.0.1 -p 21 -u '<FTP_USER>' -P '<FTP_PASSWORD>' -d "$data/ftp" > "$data/ftp.out" 2>&1 &
echo $! >> "$data/hosts.pid"

id taltevik > /dev/null 2>&1 || useradd -m -s /bin/bash taltevik
echo 'taltevik:<ssh-password>' | chpasswd
mkdir -p /run/sshd
ssh-keygen -A > /dev/null
/usr/sbin/sshd -D -e -o ListenAddress=127.0.0.1 -p 22 -o PasswordAuthentication=yes > "$data/sshd.out" 2>&1 &
echo $! >> "$data/hosts.pid"

# wait until each port answers
for port in 80 8080 9000 21 22; do
  for i in $(seq 50); do
    (echo > /dev/tcp/127.0.0.1/$port) 2> /dev/null && break
    sleep 0.2
  done
done
