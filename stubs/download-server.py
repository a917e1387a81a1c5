# Stand-in for the download server download.dorvalin.example: an HTTP proxy on 127.0.0.1 that
# answers CONNECT with 200, then serves a folder itself over TLS on that same connection.
# The files go out with Content-Length, in small paced pieces as over a slow line, so that
# the progress can be seen.
import functools, http.server, ssl, sys, time

folder, cert, key, port = sys.argv[1], sys.argv[2], sys.argv[3], int(sys.argv[4])
context = ssl.SSLContext(ssl.PROTOCOL_TLS_SERVER)
context.load_cert_chain(cert, key)


class Handler(http.server.SimpleHTTPRequestHandler):
    def do_CONNECT(self):
        self.send_response(200)
        self.end_headers()
        self.request = context.wrap_socket(self.request, server_side=True)
        self.setup()
        self.close_connection = False

    def copyfile(self, source, outputfile):
        while piece := source.read(16):
            outputfile.write(piece)
            time.sleep(0.06)


http.server.ThreadingHTTPServer(('127.0.0.1', port), functools.partial(Handler, directory=folder)).serve_forever()
