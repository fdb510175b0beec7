#!/usr/bin/env python3
# Stand-in for the SMTP server that ClientController.SendEmailToClient's SmtpClient sends to
# (Web.config's system.net/mailSettings/smtp/network; Mono's SmtpClient reads no deliveryMethod or
# specifiedPickupDirectory from the config, it always speaks SMTP): an SMTP server on 127.0.0.1
# that writes each message it is given into a pickup folder as an .eml file, headed by X-Sender
# and X-Receiver lines as a pickup directory holds it. Usage: smtp_pickup.py [port] [folder]
# (8025 and ./Mail when not given).
import os
import re
import sys
import uuid
from socketserver import StreamRequestHandler, ThreadingTCPServer


def address(command):
    found = re.search(r'<([^>]*)>', command)
    return found.group(1) if found else command.split(':', 1)[-1].strip()


class Handler(StreamRequestHandler):
    def reply(self, line):
        self.wfile.write((line + '\r\n').encode())

    def handle(self):
        sender, receivers = '', []
        self.reply('220 localhost SMTP pickup stand-in')
        for raw in self.rfile:
            command = raw.decode('utf-8', 'replace').strip()
            verb = command[:4].upper()
            if verb == 'MAIL':
                sender, receivers = address(command), []
            elif verb == 'RCPT':
                receivers.append(address(command))
            elif verb == 'DATA':
                self.reply('354 End data with <CR><LF>.<CR><LF>')
                lines = []
                for line in self.rfile:
                    if line.rstrip(b'\r\n') == b'.':
                        break
                    lines.append(line[1:] if line.startswith(b'.') else line)
                head = 'X-Sender: %s\r\n' % sender + ''.join('X-Receiver: %s\r\n' % r for r in receivers)
                path = os.path.join(folder, '%s.eml' % uuid.uuid4())
                with open(path + '.tmp', 'wb') as f:
                    f.write(head.encode() + b''.join(lines))
                os.replace(path + '.tmp', path)
            elif verb == 'QUIT':
                return self.reply('221 Bye')
            self.reply('250 localhost' if verb in ('HELO', 'EHLO') else '250 OK')


if __name__ == '__main__':
    port = int(sys.argv[1]) if len(sys.argv) > 1 else 8025
    folder = sys.argv[2] if len(sys.argv) > 2 else 'Mail'
    os.makedirs(folder, exist_ok=True)
    ThreadingTCPServer.allow_reuse_address = True
    ThreadingTCPServer(('127.0.0.1', port), Handler).serve_forever()
