#!/usr/bin/env python3
# Stand-in for the developer-notification server (VGNotificate's fixed URL, a service not rebuilt): a small
# static HTTP server that answers every GET, also proxy-form ones ("GET http://host/path"), with the
# notifications file given for the run. Point the game at it with http_proxy=http://127.0.0.1:PORT.
# Usage: server.py FILE [PORT]   (port 0 picks a free one; the chosen port is printed on the first line)
import http.server, sys

FILE = sys.argv[1]


class Handler(http.server.BaseHTTPRequestHandler):
    def do_GET(self):
        with open(FILE, "rb") as f:
            body = f.read()
        self.send_response(200)
        self.send_header("Content-Type", "text/plain; charset=utf-8")
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)

    def log_message(self, fmt, *args):
        sys.stderr.write("[NotificationServer] " + (fmt % args) + "\n")


server = http.server.HTTPServer(("127.0.0.1", int(sys.argv[2]) if len(sys.argv) > 2 else 0), Handler)
print(server.server_address[1], flush=True)
server.serve_forever()
