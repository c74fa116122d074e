#!/usr/bin/env python3
"""Stand-in for the vendor's app-manager API, which can't be had here.

Serves, on 127.0.0.1 and the port given as the only argument:
  POST .../v1/<product>/<platform>/helper/activate  refuses every key: HTTP 403 with a message
  GET  .../v1/<product>/<platform>/helper/update    the release in releases/<product>-<platform>.xml
"""
import http.server
import os
import re
import sys

RELEASES = os.path.join(os.path.dirname(os.path.abspath(__file__)), "releases")
ROUTE = re.compile(r"/v1/([\w-]+)/([\w-]+)/helper/(activate|update)$")


class Handler(http.server.BaseHTTPRequestHandler):
    def answer(self, status, body, content_type="text/plain; charset=utf-8"):
        data = body.encode("utf-8")
        self.send_response(status)
        self.send_header("Content-Type", content_type)
        self.send_header("Content-Length", str(len(data)))
        self.end_headers()
        self.wfile.write(data)

    def route(self, action):
        match = ROUTE.search(self.path.split("?")[0])
        return match.groups()[:2] if match and match.group(3) == action else None

    def do_POST(self):
        self.rfile.read(int(self.headers.get("Content-Length") or 0))
        if self.route("activate") is None:
            return self.answer(404, "Not found")
        self.answer(403, "This license key is not valid. Check the key or contact support.")

    def do_GET(self):
        found = self.route("update")
        path = found and os.path.join(RELEASES, "%s-%s.xml" % found)
        if not path or not os.path.isfile(path):
            return self.answer(404, "No release")
        with open(path, encoding="utf-8") as release:
            self.answer(200, release.read(), "application/xml; charset=utf-8")


if __name__ == "__main__":
    http.server.HTTPServer(("127.0.0.1", int(sys.argv[1])), Handler).serve_forever()
