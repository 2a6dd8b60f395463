#!/usr/bin/env python3
"""Stand-in for the central server that hands each dealer its request XML and takes the agent's
uploads (the real one is a server that commands other machines and is not rebuilt here).

  GET  /inbox?dealerID=ID   answers the request kept in DIR/inbox/ID.xml (for "A|B", the first
                            such file), once: it is then renamed ID.xml.served; empty when none.
  POST /upload?...          multipart form data: each file part is stored in DIR/uploads/, with
                            the query values beside it in <file>.query (one name=value a line);
                            a later upload of a name already stored goes beside it, as
                            <stem>.1<ext>, <stem>.2<ext> and so on.

Usage: central_server.py [--port 8085] [--dir DIR]   (listens on 127.0.0.1 only)
"""
import argparse
import os
import re
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import parse_qsl, urlsplit


def multipart_files(body, content_type):
    """Yields (file name, bytes) for each part of a multipart body that carries a file name."""
    match = re.search(r'boundary=([^;]+)', content_type or '')
    if not match:
        return
    delimiter = b'--' + match.group(1).strip().strip('"').encode()
    for part in body.split(delimiter)[1:]:
        head, sep, data = part.partition(b'\r\n\r\n')
        name = re.search(rb'filename="([^"]*)"', head)
        if sep and name:
            if data.endswith(b'\r\n'):
                data = data[:-2]
            yield os.path.basename(name.group(1).decode()), data


class Handler(BaseHTTPRequestHandler):
    root = '.'

    def answer(self, status, data):
        self.send_response(status)
        self.send_header('Content-Type', 'text/plain')
        self.send_header('Content-Length', str(len(data)))
        self.end_headers()
        self.wfile.write(data)

    def do_GET(self):
        url = urlsplit(self.path)
        if url.path != '/inbox':
            return self.answer(404, b'')
        dealers = dict(parse_qsl(url.query)).get('dealerID', '')
        for dealer in dealers.split('|'):
            path = os.path.join(self.root, 'inbox', os.path.basename(dealer) + '.xml')
            if dealer and os.path.isfile(path):
                with open(path, 'rb') as request:
                    data = request.read()
                os.replace(path, path + '.served')
                return self.answer(200, data)
        self.answer(200, b'')

    def do_POST(self):
        url = urlsplit(self.path)
        body = self.rfile.read(int(self.headers.get('Content-Length', 0)))
        if url.path != '/upload':
            return self.answer(404, b'')
        folder = os.path.join(self.root, 'uploads')
        os.makedirs(folder, exist_ok=True)
        stored = 0
        for name, data in multipart_files(body, self.headers.get('Content-Type')):
            stem, ext = os.path.splitext(name)
            copy = 0
            while os.path.exists(os.path.join(folder, name)):
                copy += 1
                name = '%s.%d%s' % (stem, copy, ext)
            with open(os.path.join(folder, name), 'wb') as upload:
                upload.write(data)
            with open(os.path.join(folder, name + '.query'), 'w') as query:
                query.writelines('%s=%s\n' % pair for pair in parse_qsl(url.query))
            stored += 1
        self.answer(200 if stored else 400, b'1' if stored else b'-1')


def main():
    parser = argparse.ArgumentParser()
    parser.add_argument('--port', type=int, default=8085)
    parser.add_argument('--dir', default='central')
    args = parser.parse_args()
    Handler.root = args.dir
    os.makedirs(os.path.join(args.dir, 'inbox'), exist_ok=True)
    ThreadingHTTPServer(('127.0.0.1', args.port), Handler).serve_forever()


if __name__ == '__main__':
    main()
