# Stand-in for the Velsavo LAN-WMBUS-D1-TC USB dongle, a device these machines
# don't have: a pseudo-terminal linked to PORT that answers the upgrader's
# frame 7E F1 02 7E, then serves avrdude's stk500v1 programming as the dongle's
# bootloader would, and writes the flash it was given to FLASHFILE.
# Usage: python3 stubs/dongle.py PORT FLASHFILE; the tool and avrdude open PORT with stubs/modemlines.so preloaded.
import os, sys, tty

port, flashfile = sys.argv[1], sys.argv[2]
master, slave = os.openpty()
tty.setraw(slave)
if os.path.islink(port):
    os.remove(port)
os.symlink(os.ttyname(slave), port)

INSYNC, OK, EOP = b'\x14', b'\x10', 0x20
SIGNATURE = b'\x1e\x95\x0f'
PARAMETERS = {0x80: 2, 0x81: 1, 0x82: 18}
flash = bytearray(b'\xff' * 32768)
address = 0

def read(count):
    data = b''
    while len(data) < count:
        data += os.read(master, count - len(data))
    return data

def answer(reply=b''):
    if read(1)[0] == EOP:
        os.write(master, INSYNC + reply + OK)

while True:
    command = read(1)[0]
    if command == 0x7e:
        if read(3) == b'\xf1\x02\x7e':
            os.write(master, b'\x7e\xf2\x03\x01\x03\x7e')
    elif command in (0x30, 0x50):
        answer()
    elif command == 0x41:
        answer(bytes([PARAMETERS.get(read(1)[0], 0)]))
    elif command == 0x42:
        read(20)
        answer()
    elif command == 0x45:
        read(read(1)[0] - 1)
        answer()
    elif command == 0x56:
        instruction = read(4)
        if instruction[:2] == b'\xac\x80':
            flash[:] = b'\xff' * len(flash)
        answer(bytes([SIGNATURE[instruction[2]] if instruction[0] == 0x30 else 0]))
    elif command == 0x55:
        low, high = read(2)
        address = (high << 8 | low) * 2
        answer()
    elif command == 0x64:
        high, low, memory = read(3)
        data = read(high << 8 | low)
        if memory == ord('F'):
            flash[address:address + len(data)] = data
        answer()
    elif command == 0x74:
        high, low, memory = read(3)
        answer(flash[address:address + (high << 8 | low)])
    elif command == 0x51:
        with open(flashfile, 'wb') as f:
            f.write(flash)
        answer()
