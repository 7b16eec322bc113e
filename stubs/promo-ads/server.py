#!/usr/bin/env python3
# Stand-in for the promo-ads server: serves the files of this folder, by file name, to any request
# sent to it as an HTTP proxy. Usage: server.py [PORT] (0 or none: a free port); prints its address.
import http.server, os, sys

HERE = os.path.dirname(os.path.abspath(__file__))

class Handler(http.server.BaseHTTPRequestHandler):
    def do_GET(self):
        name = os.path.basename(self.path.split('?')[0])
        path = os.path.join(HERE, name)
        if name == os.path.basename(__file__) or not os.path.isfile(path):
            self.send_error(404)
            return
        data = open(path, 'rb').read()
        self.send_response(200)
        self.send_header('Content-Length', str(len(data)))
        self.end_headers()
        self.wfile.write(data)

server = http.server.HTTPServer(('127.0.0.1', int(sys.argv[1]) if len(sys.argv) > 1 else 0), Handler)
print(f'http://127.0.0.1:{server.server_port}', flush=True)
server.serve_forever()
