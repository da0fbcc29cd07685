#!/usr/bin/python3
"""Vervanger (stand-in) voor SQL Server, die hier niet te krijgen is: een kleine TDS 7.4-server op
127.0.0.1:1433 waarmee de SqlClient van de webservice ongewijzigd werkt. Elke aanroep van een stored
procedure gaat als CALL naam(args) naar MariaDB, waar het schema en de procedures staan. Alleen wat
SqlClient hier stuurt wordt begrepen; gebruikersnaam en wachtwoord worden niet gecontroleerd.
Gebruik: sqlserver.py <socket van MariaDB>"""
import socketserver
import struct
import sys

import pymysql

COLLATIE = bytes([0x09, 0x04, 0xD0, 0x00, 0x34])
# Antwoord op PRELOGIN: VERSION en ENCRYPTION = 0x02 (versleuteling niet ondersteund)
PRELOGIN = bytes([0, 0, 11, 0, 6, 1, 0, 17, 0, 1, 0xFF, 16, 0, 0, 0, 0, 0, 2])
GEHELE_TYPES = (1, 2, 3, 8, 9)


def bvarchar(tekst):
    return bytes([len(tekst)]) + tekst.encode("utf-16-le")


def usvarchar(tekst):
    return struct.pack("<H", len(tekst)) + tekst.encode("utf-16-le")


def done(token=0xFD, status=0, aantal=0):
    return struct.pack("<BHHQ", token, status, 0, aantal)


def token(soort, inhoud):
    return struct.pack("<BH", soort, len(inhoud)) + inhoud


class Verbinding(socketserver.BaseRequestHandler):
    """Eén verbinding van SqlClient, met een eigen verbinding naar MariaDB"""

    def handle(self):
        self.bestand = self.request.makefile("rb")
        self.db = None
        acties = {0x12: lambda inhoud: self.stuur(PRELOGIN), 0x10: self.aanmelden, 0x0E: self.transactie, 0x03: self.rpc}
        try:
            while True:
                soort, reset, inhoud = self.lees_bericht()
                if reset:
                    self.db.rollback()
                acties[soort](inhoud)
        except EOFError:
            pass
        finally:
            if self.db:
                self.db.close()

    def lees(self, aantal):
        data = self.bestand.read(aantal)
        if len(data) < aantal:
            raise EOFError
        return data

    def lees_bericht(self):
        """Leest een bericht dat over meerdere pakketten kan lopen"""
        inhoud, reset = b"", False
        while True:
            soort, status, lengte = struct.unpack(">BBH", self.lees(8)[:4])
            inhoud += self.lees(lengte - 8)
            reset |= bool(status & 0x08)
            if status & 0x01:
                return soort, reset, inhoud

    def stuur(self, inhoud):
        for begin in range(0, len(inhoud), 4000):
            stuk = inhoud[begin:begin + 4000]
            laatste = begin + 4000 >= len(inhoud)
            self.request.sendall(struct.pack(">BBHHBB", 0x04, laatste, len(stuk) + 8, 0, 1, 0) + stuk)

    def aanmelden(self, inhoud):
        plaats, lengte = struct.unpack_from("<HH", inhoud, 68)
        databank = inhoud[plaats:plaats + 2 * lengte].decode("utf-16-le")
        self.db = pymysql.connect(unix_socket=sys.argv[1], user="root", database=databank, autocommit=True)
        loginack = bytes([1, 0x74, 0, 0, 4]) + bvarchar("Microsoft SQL Server") + bytes([16, 0, 0, 0])
        self.stuur(token(0xAD, loginack) + token(0xE3, bytes([7, 5]) + COLLATIE + bytes([0])) + done())

    def transactie(self, inhoud):
        # na de ALL_HEADERS: 5 = begin, 7 = commit, 8 = rollback
        verzoek = struct.unpack_from("<H", inhoud, struct.unpack_from("<I", inhoud)[0])[0]
        {5: self.db.begin, 7: self.db.commit, 8: self.db.rollback}[verzoek]()
        self.stuur(done())

    def rpc(self, inhoud):
        plaats = struct.unpack_from("<I", inhoud)[0]
        lengte = struct.unpack_from("<H", inhoud, plaats)[0]
        procedure = inhoud[plaats + 2:plaats + 2 + 2 * lengte].decode("utf-16-le")
        plaats += 2 + 2 * lengte + 2
        waarden = {}
        while plaats < len(inhoud):
            # naam, status, NVARCHAR met maximale lengte en collatie, waarde
            lengte = inhoud[plaats]
            naam = inhoud[plaats + 1:plaats + 1 + 2 * lengte].decode("utf-16-le")
            plaats += 1 + 2 * lengte + 1 + 8
            lengte = struct.unpack_from("<H", inhoud, plaats)[0]
            plaats += 2
            waarden[naam.lstrip("@").lower()] = None if lengte == 0xFFFF else inhoud[plaats:plaats + lengte].decode("utf-16-le")
            plaats += 0 if lengte == 0xFFFF else lengte
        try:
            antwoord = self.voer_uit(procedure, waarden) + done(0xFE)
        except pymysql.MySQLError as fout:
            fouttekst = token(0xAA, struct.pack("<IBB", fout.args[0], 1, 16) + usvarchar(str(fout.args[-1]))
                              + bvarchar("") + bvarchar(procedure) + struct.pack("<I", 1))
            antwoord = fouttekst + done(0xFE, 0x02)
        self.stuur(antwoord)

    def voer_uit(self, procedure, waarden):
        """Roept de procedure aan met de parameters in de volgorde van MariaDB"""
        antwoord = b""
        with self.db.cursor() as cursor:
            cursor.execute("SELECT PARAMETER_NAME FROM information_schema.PARAMETERS WHERE SPECIFIC_SCHEMA = DATABASE()"
                           " AND SPECIFIC_NAME = %s ORDER BY ORDINAL_POSITION", (procedure,))
            namen = [rij[0] for rij in cursor.fetchall()]
            cursor.execute("CALL `%s`(%s)" % (procedure, ", ".join(["%s"] * len(namen))),
                           [waarden.get(naam.lower()) for naam in namen])
            while True:
                if cursor.description:
                    antwoord += self.resultaat(cursor)
                if not cursor.nextset():
                    return antwoord

    def resultaat(self, cursor):
        """Zet een resultaat om in COLMETADATA, ROW-tokens en DONEINPROC"""
        geheel = [kolom[1] in GEHELE_TYPES for kolom in cursor.description]
        antwoord = struct.pack("<BH", 0x81, len(geheel))
        for kolom, isGeheel in zip(cursor.description, geheel):
            soort = bytes([0x26, 8]) if isGeheel else bytes([0xE7, 0x40, 0x1F]) + COLLATIE
            antwoord += struct.pack("<IH", 0, 1) + soort + bvarchar(kolom[0])
        rijen = cursor.fetchall()
        for rij in rijen:
            antwoord += bytes([0xD1])
            for waarde, isGeheel in zip(rij, geheel):
                if waarde is None:
                    antwoord += bytes([0]) if isGeheel else bytes([0xFF, 0xFF])
                elif isGeheel:
                    antwoord += struct.pack("<Bq", 8, waarde)
                else:
                    tekst = str(waarde).encode("utf-16-le")
                    antwoord += struct.pack("<H", len(tekst)) + tekst
        return antwoord + done(0xFF, 0x11, len(rijen))


if __name__ == "__main__":
    socketserver.ThreadingTCPServer.allow_reuse_address = True
    socketserver.ThreadingTCPServer.daemon_threads = True
    socketserver.ThreadingTCPServer(("127.0.0.1", 1433), Verbinding).serve_forever()
