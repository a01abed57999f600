#!/usr/bin/env python3
"""Stand-in for the quotes4all.net server, which cannot be had here: an HTTP proxy on
127.0.0.1 that answers for that host alone, from quotes.xml and images/ beside it.
With a COMMAND it runs it with http_proxy pointing here and exits with its code;
alone, it prints its address and serves until stopped."""
import os, subprocess, sys, threading
import xml.etree.ElementTree as ET
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import parse_qs, urlsplit

HERE = os.path.dirname(os.path.abspath(__file__))


def feed(query):
    """The quotes of quotes.xml, at most as many as the query's entries value asks for."""
    root = ET.parse(os.path.join(HERE, 'quotes.xml')).getroot()
    entries = parse_qs(query).get('entries')
    if entries:
        for quote in list(root)[int(entries[0]):]:
            root.remove(quote)
    root.set('entries', str(len(root)))
    return ET.tostring(root, encoding='utf-8')


class Handler(BaseHTTPRequestHandler):
    def do_GET(self):
        url = urlsplit(self.path)
        body = None
        if url.hostname == 'quotes4all.net':
            image = os.path.join(HERE, 'images', os.path.basename(url.path))
            if url.path == '/xml/quotes..xml':
                body = feed(url.query)
            elif url.path.startswith('/images/') and os.path.isfile(image):
                with open(image, 'rb') as f:
                    body = f.read()
        if body is None:
            self.send_error(404)
            return
        self.send_response(200)
        self.send_header('Content-Length', str(len(body)))
        self.end_headers()
        self.wfile.write(body)


if __name__ == '__main__':
    server = ThreadingHTTPServer(('127.0.0.1', 0), Handler)
    address = 'http://127.0.0.1:%d' % server.server_port
    if len(sys.argv) < 2:
        print(address, flush=True)
        server.serve_forever()
    threading.Thread(target=server.serve_forever, daemon=True).start()
    sys.exit(subprocess.call(sys.argv[1:], env=dict(os.environ, http_proxy=address)))
