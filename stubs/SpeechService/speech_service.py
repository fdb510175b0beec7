#!/usr/bin/env python3
# Stand-in for the speech web service that HomeController.GetAudio downloads from
# (www.ispeech.org's p/generic/getaudio): an HTTP server on 127.0.0.1 that answers
# GET /p/generic/getaudio?action=convert&speed=..&voice=..&text=.. with a WAV that espeak-ng
# speaks from the text. Usage: speech_service.py [port] (8090 when not given).
import subprocess
import sys
import tempfile
from http.server import BaseHTTPRequestHandler, HTTPServer
from urllib.parse import parse_qs, urlsplit

# The language words in the service's voice names (e.g. chchinesefemale, usenglishmale).
LANGUAGES = {'chinese': 'cmn', 'cantonese': 'yue', 'english': 'en', 'french': 'fr', 'german': 'de',
             'spanish': 'es', 'italian': 'it', 'japanese': 'ja', 'korean': 'ko', 'russian': 'ru'}


def espeak_voice(voice):
    language = next((code for word, code in LANGUAGES.items() if word in voice), 'en')
    return language + ('+f3' if voice.endswith('female') else '')


class Handler(BaseHTTPRequestHandler):
    def do_GET(self):
        url = urlsplit(self.path)
        query = {name: values[0] for name, values in parse_qs(url.query).items()}
        if url.path != '/p/generic/getaudio':
            return self.send_error(404)
        if query.get('action') != 'convert' or not query.get('text'):
            return self.send_error(400, 'action=convert and a text are required')
        try:
            speed = int(query.get('speed', '0'))  # -10 .. 10, 0 the normal speed
        except ValueError:
            return self.send_error(400, 'speed must be a whole number')
        with tempfile.NamedTemporaryFile(suffix='.wav') as wav:
            command = ['espeak-ng', '-v', espeak_voice(query.get('voice', '').lower()),
                       '-s', str(175 + 10 * speed), '-w', wav.name]
            result = subprocess.run(command, input=query['text'].encode('utf-8'), capture_output=True)
            if result.returncode != 0:
                return self.send_error(500, result.stderr.decode('utf-8', 'replace').strip())
            data = wav.read()
        self.send_response(200)
        self.send_header('Content-Type', 'audio/wav')
        self.send_header('Content-Length', str(len(data)))
        self.end_headers()
        self.wfile.write(data)


if __name__ == '__main__':
    HTTPServer(('127.0.0.1', int(sys.argv[1]) if len(sys.argv) > 1 else 8090), Handler).serve_forever()
