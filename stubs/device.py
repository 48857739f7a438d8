"""Stand-in for the measuring instrument: a Modbus RTU serial server on Debian's python3-pymodbus.

Run it on one end of a socat pseudo-terminal pair and point the library at the other end:
    /usr/bin/python3 stubs/device.py PORT [UNIT]
Holding register N starts at N and input register N at 0x4000 + N; both reach past 4133, the
highest fixed window, and an address past them answers exception code 2. Frames for any other
unit address get no reply.
"""
import sys

from pymodbus.datastore import ModbusSequentialDataBlock, ModbusServerContext, ModbusSlaveContext
from pymodbus.server import StartSerialServer
from pymodbus.transaction import ModbusRtuFramer

REGISTERS = 4200

port = sys.argv[1]
unit = int(sys.argv[2]) if len(sys.argv) > 2 else 1
store = ModbusSlaveContext(
    hr=ModbusSequentialDataBlock(0, list(range(REGISTERS))),
    ir=ModbusSequentialDataBlock(0, [0x4000 + i for i in range(REGISTERS)]),
    zero_mode=True,
)
StartSerialServer(context=ModbusServerContext(slaves={unit: store}, single=False),
                  framer=ModbusRtuFramer, port=port, baudrate=9600)
