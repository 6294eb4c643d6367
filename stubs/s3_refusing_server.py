"""Stand-in for the Amazon S3 licence server, which can't be had here: it answers every request
with S3's refusal (HTTP 403, AccessDenied error body). It always refuses.
Start: python3 stubs/s3_refusing_server.py [port]   (default 9000, on 127.0.0.1)"""
import sys
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer

BODY = (b'<?xml version="1.0" encoding="UTF-8"?>\n<Error><Code>AccessDenied</Code>'
        b'<Message>Access Denied</Message><RequestId>0</RequestId></Error>')


class Refuse(BaseHTTPRequestHandler):
    def refuse(self):
        length = int(self.headers.get("Content-Length") or 0)
        self.rfile.read(length)
        self.send_response(403)
        self.send_header("Content-Type", "application/xml")
        self.send_header("Content-Length", str(len(BODY)))
        self.end_headers()
        if self.command != "HEAD":
            self.wfile.write(BODY)

    do_GET = do_PUT = do_POST = do_DELETE = do_HEAD = refuse


ThreadingHTTPServer(("127.0.0.1", int(sys.argv[1]) if len(sys.argv) > 1 else 9000), Refuse).serve_forever()
