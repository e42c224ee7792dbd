"""Stand-in for SQL Server, for this project's runs and tests only.

Serves TDS 7.4 on 127.0.0.1 and hands every statement and parameter to an in-memory SQLite
database, loaded in order from the given .sql files. Any login is accepted and no TLS is offered.
Usage: python3 stubs/sqlserver.py [--port N] FILE.sql...
"""
import datetime
import socketserver
import sqlite3
import struct
import sys
import threading

COLLATION = b'\x09\x04\xd0\x00\x34'
sqlite3.register_converter('DATETIME', lambda b: datetime.datetime.fromisoformat(b.decode()))
db = sqlite3.connect(':memory:', check_same_thread=False, isolation_level=None,
                     detect_types=sqlite3.PARSE_DECLTYPES)
lock = threading.Lock()


def b_varchar(s):
    return bytes([len(s)]) + s.encode('utf-16-le')


def token(kind, body):
    return struct.pack('<BH', kind, len(body)) + body


def done(kind, status, count=0):
    return struct.pack('<BHHQ', kind, status, 0, count)


def nvarchar(v):
    return b'\xff\xff' if v is None else struct.pack('<H', len(str(v)) * 2) + str(v).encode('utf-16-le')


def datetimn(v):
    if v is None:
        return b'\x00'
    seconds = v.hour * 3600 + v.minute * 60 + v.second + v.microsecond / 1e6
    return struct.pack('<BiI', 8, (v.date() - datetime.date(1900, 1, 1)).days, round(seconds * 300))


def column(values):
    """TYPE_INFO of a column, chosen from its values, and the writer of one value; other values go as text."""
    kinds = {type(v) for v in values if v is not None}
    if kinds == {int} and all(-2**31 <= v < 2**31 for v in values if v is not None):
        return b'\x26\x04', lambda v: b'\x00' if v is None else struct.pack('<Bi', 4, v)
    if kinds == {datetime.datetime}:
        return b'\x6f\x08', datetimn
    return b'\xe7\x40\x1f' + COLLATION, nvarchar


def result(cur):
    rows = cur.fetchall()
    cols = [column([r[i] for r in rows]) for i in range(len(cur.description))]
    out = struct.pack('<BH', 0x81, len(cols))
    for (info, _), d in zip(cols, cur.description):
        out += struct.pack('<IH', 0, 1) + info + b_varchar(d[0])
    for r in rows:
        out += b'\xd1' + b''.join(write(v) for (_, write), v in zip(cols, r))
    return out, len(rows)


def split(sql):
    statements, current = [], ''
    for part in sql.split(';'):
        current += part + ';'
        if sqlite3.complete_statement(current):
            if current.strip(' \t\r\n;'):
                statements.append(current)
            current = ''
    return statements + ([current] if current.strip(' \t\r\n;') else [])


def run(sql, params, rpc):
    """Runs each statement of a batch, or of an sp_executesql call, and answers in tokens."""
    out, status = b'', 0
    try:
        with lock:
            for statement in split(sql):
                cur = db.execute(statement, params)
                data, count = result(cur) if cur.description else (b'', max(cur.rowcount, 0))
                out += data + done(0xFF if rpc else 0xFD, 0x11, count)
    except sqlite3.Error as e:
        message = str(e)
        out += token(0xAA, struct.pack('<iBBH', 50000, 1, 16, len(message)) + message.encode('utf-16-le')
                     + b_varchar('') + b_varchar('') + struct.pack('<i', 1))
        status = 2
    if rpc:
        return out + b'\x79' + struct.pack('<i', status) + done(0xFE, status)
    return out + done(0xFD, status)


def call(data):
    """An RPC request: sp_executesql's statement, declarations, then the named parameters."""
    pos = struct.unpack_from('<I', data)[0]
    n = struct.unpack_from('<H', data, pos)[0]
    pos += 6 if n == 0xFFFF else 4 + 2 * n
    values = []
    while pos < len(data):
        n = data[pos]
        name = data[pos + 1:pos + 1 + 2 * n].decode('utf-16-le')
        pos += 2 + 2 * n
        kind = data[pos]
        if kind in (0xE7, 0xEF):
            size = struct.unpack_from('<H', data, pos + 8)[0]
            pos += 10
            value = None if size == 0xFFFF else data[pos:pos + size].decode('utf-16-le')
        elif kind == 0x26:
            size = data[pos + 2]
            pos += 3
            value = int.from_bytes(data[pos:pos + size], 'little', signed=True) if size else None
        else:
            raise ValueError('parameter type 0x%02x not served' % kind)
        pos += 0 if value is None else size
        values.append((name, value))
    return run(values[0][1], {name[1:]: value for name, value in values[2:]}, True)


def login(data):
    offset, n = struct.unpack_from('<HH', data, 68)
    database = data[offset:offset + 2 * n].decode('utf-16-le') or 'master'
    return (token(0xE3, b'\x01' + b_varchar(database) + b_varchar(''))
            + token(0xE3, b'\x07\x05' + COLLATION + b'\x00')
            + token(0xAD, b'\x01\x74\x00\x00\x04' + b_varchar('sqlserver.py') + b'\x0f\x00\x00\x00')
            + done(0xFD, 0))


PRELOGIN = bytes([0, 0, 11, 0, 6, 1, 0, 17, 0, 1, 0xFF, 15, 0, 0, 0, 0, 0, 2])


class Handler(socketserver.BaseRequestHandler):
    def receive(self, n):
        data = b''
        while len(data) < n:
            chunk = self.request.recv(n - len(data))
            if not chunk:
                raise ConnectionError
            data += chunk
        return data

    def send(self, data):
        for i in range(0, max(len(data), 1), 4088):
            part = data[i:i + 4088]
            last = 1 if i + 4088 >= len(data) else 0
            self.request.sendall(struct.pack('>BBHHBB', 4, last, len(part) + 8, 0, (i // 4088 + 1) % 256, 0) + part)

    def handle(self):
        try:
            while True:
                data, status = b'', 0
                while not status & 1:
                    kind, status, length = struct.unpack('>BBH', self.receive(8)[:4])
                    data += self.receive(length - 8)
                if kind == 0x12:
                    self.send(PRELOGIN)
                elif kind == 0x10:
                    self.send(login(data))
                elif kind == 0x01:
                    self.send(run(data[struct.unpack_from('<I', data)[0]:].decode('utf-16-le'), {}, False))
                elif kind == 0x03:
                    self.send(call(data))
                elif kind == 0x06:
                    self.send(done(0xFD, 0x20))
        except (ConnectionError, OSError):
            pass


if __name__ == '__main__':
    args, port = sys.argv[1:], 1433
    if args[:1] == ['--port']:
        args, port = args[2:], int(args[1])
    for name in args:
        with open(name, encoding='utf-8') as f:
            db.executescript(f.read())
    socketserver.ThreadingTCPServer.allow_reuse_address = True
    socketserver.ThreadingTCPServer.daemon_threads = True
    with socketserver.ThreadingTCPServer(('127.0.0.1', port), Handler) as server:
        server.serve_forever()
