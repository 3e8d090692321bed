#!/usr/bin/env python3
"""Stand-in for the Argos DIX SOAP web service (GardeVia.Tagging.Argos.Service.DixServicePortTypeClient).

Answers SOAP 1.1 POSTs on 127.0.0.1 from the observations in observations.csv beside this file:
the SOAPAction names the operation, the request's fields choose the columns and rows.
Start: python3 stubs/argos/dix_stub.py [port]   (default port 8001)
"""
import csv, os, sys, xml.etree.ElementTree as ET
from http.server import BaseHTTPRequestHandler, HTTPServer
from xml.sax.saxutils import escape

SOAP = "http://schemas.xmlsoap.org/soap/envelope/"
with open(os.path.join(os.path.dirname(os.path.abspath(__file__)), "observations.csv"), newline="") as f:
    OBS = list(csv.DictReader(f))
SENSORS = max(len(o["sensors"].split()) for o in OBS)
MESSAGES = []  # what sendMessage was given, read back by consultMessage

# the columns each display flag adds, in output order
GROUPS = [(None, ["platformId", "platform", "program"]), ("displayHexId", ["hexId"]),
          ("displayCollect", ["pass", "sat", "frequency"]), ("displayMessage", ["msgDate", "level"]),
          ("displayLocation", ["locDate", "locClass", "latitude", "longitude", "altitude"]),
          ("displayImageLocation", ["lat2", "lon2"]),
          ("displayDiagnostic", ["errorRadius", "semiMajor", "semiMinor", "orientation", "gdop", "nopc"]),
          ("displayRawData", ["rawData"]),
          ("displaySensor", ["sensor%02d" % (i + 1) for i in range(SENSORS)])]


def flag(req, name):
    return req.get(name, "false") in ("true", "1")


def observations(req):
    """Columns chosen by the display flags; with argDistrib 'best' only the strongest message of each pass."""
    cols = [c for g, cs in GROUPS if g is None or flag(req, g) for c in cs]
    rows = OBS
    if req.get("argDistrib") == "best":
        rows = [max((o for o in OBS if o["pass"] == p), key=lambda o: float(o["level"]))
                for p in dict.fromkeys(o["pass"] for o in OBS)]
    out = []
    for o in rows:
        values = [int(v) for v in o["sensors"].split()]
        r = dict(o, rawData="".join("%02X" % v for v in values))
        r.update(("sensor%02d" % (i + 1), str(v)) for i, v in enumerate(values))
        out.append([(c, r.get(c, "")) for c in cols])
    return out


def as_csv(rows, header):
    lines = [",".join(c for c, _ in rows[0])] if header and rows else []
    return "\n".join(lines + [",".join(v for _, v in r) for r in rows]) + "\n"


def as_xml(rows, root="data", item="obs"):
    return "<%s>%s</%s>" % (root, "".join("<%s>%s</%s>" % (item, "".join(
        "<%s>%s</%s>" % (c, escape(v), c) for c, v in r if v), item) for r in rows), root)


def as_kml(req):
    marks = []
    for o in {(o["platformId"], o["locDate"]): o for o in OBS if o["latitude"]}.values():
        text = ["%s class %s at %s" % (o["platform"], o["locClass"], o["locDate"])] if flag(req, "displayDescription") else []
        if flag(req, "displayDiagnostic"):
            text.append("error radius %s m, GDOP %s, %s messages" % (o["errorRadius"], o["gdop"], o["nopc"]))
        marks.append("<Placemark><name>%s</name>%s<Point><coordinates>%s,%s,%s</coordinates></Point></Placemark>" % (
            o["platformId"], "<description>%s</description>" % escape("; ".join(text)) if text else "",
            o["longitude"], o["latitude"], o["altitude"] or "0"))
    return '<kml xmlns="http://www.opengis.net/kml/2.2"><Document>%s</Document></kml>' % "".join(marks)


def as_xsd():
    cols = [c for _, cs in GROUPS for c in cs]
    return ('<xs:schema xmlns:xs="http://www.w3.org/2001/XMLSchema"><xs:element name="data"><xs:complexType><xs:sequence>'
            '<xs:element name="obs" minOccurs="0" maxOccurs="unbounded"><xs:complexType><xs:sequence>%s'
            '</xs:sequence></xs:complexType></xs:element></xs:sequence></xs:complexType></xs:element></xs:schema>'
            % "".join('<xs:element name="%s" type="xs:string" minOccurs="0"/>' % c for c in cols))


def distinct(keys, rows, shown=()):
    """The first row of each distinct key, as its key columns and the shown ones."""
    seen = {}
    for o in rows:
        seen.setdefault(tuple(o[k] for k in keys), o)
    return [[(k, o[k]) for k in list(keys) + list(shown)] for o in seen.values()]


def send_message(text):
    MESSAGES.append(text)
    return str(len(MESSAGES))


# operation (the SOAPAction) -> (element of the answer, answer built from the request's fields)
OPERATIONS = {
    "getCsv": ("csvResponse", lambda r: as_csv(observations(r), flag(r, "showHeader"))),
    "getObsCsv": ("obsResponse", lambda r: as_csv(observations(r), flag(r, "showHeader"))),
    "getXml": ("xmlResponse", lambda r: as_xml(observations(r))),
    "getStreamXml": ("streamXmlResponse", lambda r: as_xml(observations(r))),
    "getObsXml": ("obsResponse", lambda r: as_xml(observations(r))),
    "getKml": ("kmlResponse", as_kml),
    "getXsd": ("xsdResponse", lambda r: as_xsd()),
    "getPlatformList": ("platformListResponse", lambda r: as_xml(distinct(["program", "platformId", "platform", "hexId"], OBS), "platformList", "platform")),
    "getAop": ("aopResponse", lambda r: as_xml(distinct(["sat", "pass"], sorted(OBS, key=lambda o: o["msgDate"]), ["msgDate"]), "aop", "satellitePass")),
    "sendMessage": ("messageResponse", lambda r: send_message(r["text"])),
    "consultMessage": ("consultResponse", lambda r: as_xml([[("number", str(i + 1)), ("text", m)] for i, m in enumerate(MESSAGES)], "messages", "message")),
}


class Handler(BaseHTTPRequestHandler):
    def do_POST(self):
        action = self.headers.get("SOAPAction", "").strip('"')
        body = ET.fromstring(self.rfile.read(int(self.headers["Content-Length"]))).find("{%s}Body" % SOAP)
        request = body[0] if len(body) else ET.Element("empty")
        fields = {e.tag.split("}")[-1]: (e.text or "") for e in request}
        fields["text"] = request.text or ""
        if action in OPERATIONS:
            element, answer = OPERATIONS[action]
            ns = request.tag[1:].split("}")[0] if request.tag.startswith("{") else ""  # as the client qualified its request
            status, payload = 200, '<%s xmlns="%s">%s</%s>' % (element, ns, escape(answer(fields)), element)
        else:
            status, payload = 500, "<s:Fault><faultcode>s:Client</faultcode><faultstring>unknown operation %s</faultstring></s:Fault>" % escape(action)
        data = ('<s:Envelope xmlns:s="%s"><s:Body>%s</s:Body></s:Envelope>' % (SOAP, payload)).encode("utf-8")
        self.send_response(status)
        self.send_header("Content-Type", "text/xml; charset=utf-8")
        self.send_header("Content-Length", str(len(data)))
        self.end_headers()
        self.wfile.write(data)


if __name__ == "__main__":
    HTTPServer(("127.0.0.1", int(sys.argv[1]) if len(sys.argv) > 1 else 8001), Handler).serve_forever()
