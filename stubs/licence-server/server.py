#!/usr/bin/env python3
"""Stand-in for the licence server: it refuses every activation, with HTTP 403.

The program posts the stored key to LicenseUrl (basic.json), which points at this server on this
machine. Usage: python3 server.py [port]   (default 8765, the port of LicenseUrl)
"""
import sys
from http.server import BaseHTTPRequestHandler, HTTPServer


class Refuse(BaseHTTPRequestHandler):
    def do_POST(self):
        self.rfile.read(int(self.headers.get('Content-Length', 0)))
        self.send_response(403)
        self.end_headers()
        self.wfile.write(b'Refused')

    do_GET = do_POST

    def log_message(self, *args):
        pass


HTTPServer(('localhost', int(sys.argv[1]) if len(sys.argv) > 1 else 8765), Refuse).serve_forever()
