#!/usr/bin/env python3
"""Stand-in server for the auction searcher client (AuctionS.exe); Python 3 standard library only.

Outside servers cannot be had here, so this one program answers for them. It listens on 127.0.0.1
only and is used as the client's HTTP proxy (http_proxy=http://127.0.0.1:PORT), so the client and
its config files keep their real URLs. It answers:
- eBay's search result pages, computed from the item catalogue (stubs/catalogue.tsv) and the site
  config files the client ships (Certes.AuctionSearcher.Client/config): the base URLs, query-string
  names, page sizes, date format and time-left markers are read from those files. Title searches
  answer in the HTML layout, seller searches in the script layout.
- the licence server (Authenticator.Authenticate): always refuses, with a Description saying why;
- the vendor's services: GetConfigFilenames (one row per config file, with its own version) and
  SubmitErrorReport (appends the report to the reports file, answers true);
- the vendor's redirect URL for rId ConfigFileUpdateUrl: the named config file's content.

Usage: python3 stubs/standin.py [--port 8080] [--config DIR] [--reports FILE]
--port 0 picks a free port; the first line on stdout names the address it listens on.
"""
import argparse, datetime, html, os, re, tempfile, threading, time
import xml.etree.ElementTree as ET
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import parse_qs, urlsplit
from xml.sax.saxutils import escape

HERE = os.path.dirname(os.path.abspath(__file__))
VENDOR = 'www.vendor.example'
CONFIG_NAME = re.compile(r'^(SearchScraperConfig|CookieConfig)\((.+)\)\.xml$')
# site text in the config file names -> EbaySite member name, currency pattern, group and decimal separators
SITES = {
    'United States': ('UnitedStatesOfAmerica', '${}', ',', '.'),
    'United States Motors': ('UnitedStatesMotorsSite', '${}', ',', '.'),
    'United Kingdom': ('UnitedKingdom', '\u00a3{}', ',', '.'),
    'Germany': ('Germany', '{} \u20ac', '.', ','),
    'Australia': ('Australia', '${}', ',', '.'),
}
MONTHS = 'Jan Feb Mar Apr May Jun Jul Aug Sep Oct Nov Dec'.split()
SOAP = ('<?xml version="1.0" encoding="utf-8"?><soap:Envelope xmlns:soap="http://schemas.xmlsoap.org/soap/envelope/" '
        'xmlns:xsi="http://www.w3.org/2001/XMLSchema-instance" xmlns:xsd="http://www.w3.org/2001/XMLSchema">'
        '<soap:Body>{}</soap:Body></soap:Envelope>')
DATASET = ('<xs:schema id="NewDataSet" xmlns="" xmlns:xs="http://www.w3.org/2001/XMLSchema" xmlns:msdata="urn:schemas-microsoft-com:xml-msdata">'
           '<xs:element name="NewDataSet" msdata:IsDataSet="true"><xs:complexType><xs:choice minOccurs="0" maxOccurs="unbounded">'
           '<xs:element name="ConfigFilenameTable"><xs:complexType><xs:sequence>{}</xs:sequence></xs:complexType></xs:element>'
           '</xs:choice></xs:complexType></xs:element></xs:schema>'
           '<diffgr:diffgram xmlns:msdata="urn:schemas-microsoft-com:xml-msdata" xmlns:diffgr="urn:schemas-microsoft-com:xml-diffgram-v1">'
           '<NewDataSet xmlns="">{}</NewDataSet></diffgr:diffgram>')
COLUMNS = ('Filename', 'ScraperType', 'EbaySite', 'Version')


def read_meta(path):
    """Meta items of a config file: name -> list of values (the version item: its value attribute)."""
    root = ET.parse(path).getroot()
    return {i.get('name'): [v.text or '' for v in i.findall('value')] or i.get('value') for i in root.iter('item')}


def config_files():
    """(file name, scraper type, site text) of every config file served."""
    for name in sorted(os.listdir(ARGS.config)):
        m = CONFIG_NAME.match(name)
        if m and m.group(2) in SITES:
            yield name, 'Search' if m.group(1) == 'SearchScraperConfig' else 'Cookies', m.group(2)


def load_catalogue():
    """Items of the catalogue; a row with copies N > 1 lists N items with successive numbers."""
    items = []
    with open(os.path.join(HERE, 'catalogue.tsv'), encoding='utf-8') as f:
        rows = [l.rstrip('\n').split('\t') for l in f if l.strip() and not l.startswith('#')]
    for num, title, sub, cat, seller, price, bids, mins, bin_, flags, copies, desc in rows:
        for k in range(int(copies)):
            items.append(dict(num=str(int(num) + k), title=title + (' #%d' % (k + 1) if int(copies) > 1 else ''), sub=sub,
                              cat=cat, seller=seller, price=float(price), bids=int(bids), mins=int(mins) + k,
                              bin=float(bin_), flags=flags, desc=desc))
    return sorted(items, key=lambda i: (i['mins'], i['num']))


def money(site, value):
    _, pattern, group, dec = SITES[site]
    text = '{:,.2f}'.format(value).replace(',', '\0').replace('.', dec).replace('\0', group)
    return pattern.format(text)


def count(site, n):
    return '{:,}'.format(n).replace(',', SITES[site][2])


def dotnet_date(fmt, t):
    """Formats t with the .NET custom format fmt (tokens MMM, MM, dd, HH, mm, ss)."""
    parts = {'MMM': MONTHS[t.month - 1], 'MM': '%02d' % t.month, 'dd': '%02d' % t.day,
             'HH': '%02d' % t.hour, 'mm': '%02d' % t.minute, 'ss': '%02d' % t.second}
    return re.sub('MMM|MM|dd|HH|mm|ss', lambda m: parts[m.group()], fmt)


def qs_name(template):
    """The query-string name in a template such as '&satitle={0}'."""
    return template.lstrip('&?').split('=')[0]


def find_search(url):
    """(site, 'AUCTION' or 'SELLER', meta items, index) of the config base URL that url starts with."""
    u, q = urlsplit(url), parse_qs(urlsplit(url).query, keep_blank_values=True)
    for name, kind, site in config_files():
        if kind != 'Search':
            continue
        meta = read_meta(os.path.join(ARGS.config, name))
        for prefix in ('AUCTION', 'SELLER'):
            for i, base in enumerate(meta[prefix + '_SEARCH_BASE_URL']):
                b = urlsplit(base)
                if (b.hostname, b.path.lower()) == (u.hostname, u.path.lower()) and all(
                        q.get(k) == v for k, v in parse_qs(b.query, keep_blank_values=True).items()):
                    return site, prefix, meta, i
    return None


def search_page(url):
    """The result page for url, or None when url is no configured search."""
    found = find_search(url)
    if not found:
        return None
    site, prefix, meta, i = found
    q = parse_qs(urlsplit(url).query, keep_blank_values=True)

    def arg(key):  # the value of the query-string part the config names under key ('' when absent)
        return q.get(qs_name(meta[prefix + '_QS_' + key][i]), [''])[-1].strip()

    per_page = int(arg('ITEMSPERPAGE') or meta[prefix + '_QS_ITEMSPERPAGE_VALUE'][i])
    items = load_catalogue()
    if prefix == 'SELLER':
        items = [t for t in items if t['seller'].lower() == arg('SELLERID').lower()]
        start = (int(arg('PAGE') or 1) - 1) * per_page
    else:
        words, desc = arg('TITLE').lower().split(), qs_name(meta['AUCTION_QS_SEARCHTITLEANDDESCRIPTION'][i]) in q
        low, high = (float(arg(k).replace(',', '.')) if arg(k) else None for k in ('MINPRICE', 'MAXPRICE'))
        items = [t for t in items
                 if all(w in (t['title'] + (' ' + t['desc'] if desc else '')).lower() for w in words)
                 and (not arg('CATEGORY') or t['cat'] == arg('CATEGORY'))
                 and (low is None or t['price'] >= low) and (high is None or t['price'] <= high)]
        start = int(arg('PAGE') or 0)
    # Featured items head every page, so a search of several pages sees them more than once.
    shown = [t for t in items if 'F' in t['flags']] + items[start:start + per_page]
    now = datetime.datetime.now()
    if prefix == 'SELLER':
        return script_page(site, meta, arg('SELLERID'), len(items), shown, now)
    return html_page(site, meta, arg('TITLE'), len(items), shown, now)


def html_page(site, meta, title, total, items, now):
    """Title search results, HTML layout: one <table class="item"> per item, time left as text."""
    days, hours, mins = (meta['TIME_REMAINING_' + k][0] for k in ('DAYS', 'HOURS', 'MINS'))
    icons = (('P', 'iconPic', 'Picture'), ('G', 'iconGift', 'Gift'), ('Y', 'iconPayPal', 'PayPal'),
             ('B', 'iconBuyerProtection', 'Buyer protection'))
    out = ['<html><head><meta charset="utf-8"><title>%s | eBay</title></head><body>\n'
           '<div class="count"><span class="countNum">%s</span> items found for <b>%s</b></div>\n'
           % (html.escape(title), count(site, total), html.escape(title))]
    for t in items:
        d, rest = divmod(t['mins'], 1440)
        left = ' '.join('%d%s' % (v, m) for v, m in ((d, days), (rest // 60, hours)) if v) + ' %d%s' % (rest % 60, mins)
        marks = [(c, n, a) for c, n, a in icons if c in t['flags']]
        if t['bin'] > 0 or 'X' in t['flags']:
            marks.append(('', 'iconBuyItNow', 'Buy It Now'))
        out.append('<table class="item"><tr><td class="details"><a class="title" href="http://cgi.ebay.com/ws/eBayISAPI.dll?ViewItem&amp;item=%s">%s</a>'
                   '<div class="subtitle">%s</div></td><td class="icons">%s</td><td class="price">%s</td><td class="bids">%s</td>'
                   '<td class="time" title="%s">%s</td></tr></table>\n'
                   % (t['num'], html.escape(t['title']), html.escape(t['sub']),
                      ''.join('<img src="http://pics.ebaystatic.com/aw/pics/icon/%s.gif" alt="%s">' % (n, a) for _, n, a in marks),
                      money(site, t['price']), '-' if 'X' in t['flags'] else t['bids'],
                      (now + datetime.timedelta(minutes=t['mins'])).strftime('%Y-%m-%d %H:%M'), left.strip()))
    return ''.join(out) + '</body></html>\n'


def script_page(site, meta, seller, total, items, now):
    """Seller search results, script layout: one listing({...}); call per item, end date and time apart."""
    fmt = meta['DATE_FORMAT'][0]
    date_fmt, time_fmt = fmt[:fmt.index('HH')], fmt[fmt.index('HH'):]
    out = ['<html><head><meta charset="utf-8"><title>Items for sale by %s | eBay</title></head><body>\n'
           '<script type="text/javascript">\nvar listingData = new Array();\nvar totalItems = %d;\n' % (html.escape(seller), total)]
    for t in items:
        end = now + datetime.timedelta(minutes=t['mins'])
        out.append('listing({num:"%s",ttl:"%s",sub:"%s",prc:"%s",bids:%d,endd:"%s",endt:"%s",pic:%d,gift:%d,pp:%d,ppbp:%d,bin:"%s",type:"%s"});\n'
                   % (t['num'], html.escape(t['title']), html.escape(t['sub']), money(site, t['price']), t['bids'],
                      dotnet_date(date_fmt, end), dotnet_date(time_fmt, end),
                      *(int(c in t['flags']) for c in 'PGYB'), money(site, t['bin']),
                      'FixedPrice' if 'X' in t['flags'] else 'Auction'))
    return ''.join(out) + '</script></body></html>\n'


def soap_reply(op, ns, inner):
    return SOAP.format('<{0}Response xmlns="{1}"><{0}Result>{2}</{0}Result></{0}Response>'.format(op, ns, inner))


def authenticate(request):
    """Echoes the AuthenticationInfo it got, with Authenticated false and the reason in Description."""
    info = {e.tag.split('}')[-1]: e.text or '' for e in request}
    if not info.get('RegistrationId'):
        reason = 'No registration id was sent: this copy is not registered.'
    else:
        reason = 'Registration %s of payer %s is not known to the licence server: this copy is not registered.' % (info['RegistrationId'], info.get('PayerId', ''))
    info.update(Authenticated='false', Description=reason)
    return ''.join('<%s>%s</%s>' % (k, escape(v), k) for k, v in info.items())


def config_filenames(_):
    """ConfigFilenameTable as a DataSet: one row per config file served, with that file's version."""
    rows = ''
    for n, (name, kind, site) in enumerate(config_files()):
        values = (name, kind, SITES[site][0], read_meta(os.path.join(ARGS.config, name))['version'])
        rows += '<ConfigFilenameTable diffgr:id="ConfigFilenameTable%d" msdata:rowOrder="%d">%s</ConfigFilenameTable>' % (
            n + 1, n, ''.join('<%s>%s</%s>' % (c, escape(v), c) for c, v in zip(COLUMNS, values)))
    return DATASET.format(''.join('<xs:element name="%s" type="xs:string" minOccurs="0" />' % c for c in COLUMNS), rows)


def submit_error_report(request):
    """Appends the report (error text and the user's notes) to the reports file."""
    args = {e.tag.split('}')[-1]: e.text or '' for e in request}
    with open(ARGS.reports, 'a', encoding='utf-8') as f:
        f.write('=== Error report %s\n--- Error:\n%s\n--- Notes:\n%s\n' % (
            datetime.datetime.now().isoformat(timespec='seconds'), args.get('errorMessage', ''), args.get('userMessage', '')))
    return 'true'


# endpoint path -> (namespace, operations)
SERVICES = {
    '/auctionsearcher/security/authenticator.asmx': ('http://www.vendor.example/AuctionSearcher/security', {'Authenticate': authenticate}),
    '/auctionsearcher/services.asmx': ('http://www.vendor.example/auctionsearcher',
                                       {'GetConfigFilenames': config_filenames, 'SubmitErrorReport': submit_error_report}),
}


class Handler(BaseHTTPRequestHandler):
    protocol_version = 'HTTP/1.1'

    def url(self):
        return self.path if '://' in self.path else 'http://%s%s' % (self.headers.get('Host', ''), self.path)

    def answer(self, status, body, ctype='text/html; charset=utf-8'):
        data = body.encode('utf-8') if isinstance(body, str) else body
        # Kept open when the client asks, as a web server or proxy does: a client of a proxy asks
        # with Proxy-Connection, which http.server does not read.
        if 'keep-alive' in self.headers.get('Proxy-Connection', '').lower():
            self.close_connection = False
        self.send_response(status)
        self.send_header('Content-Type', ctype)
        self.send_header('Content-Length', str(len(data)))
        self.end_headers()
        self.wfile.write(data)

    def do_GET(self):
        u = urlsplit(self.url())
        if u.hostname == VENDOR and u.path.lower() == '/auctionsearcher/redirect.aspx':
            q = {k: v[-1] for k, v in parse_qs(u.query).items()}
            name = q.get('rV0', '')
            if q.get('rId') == 'ConfigFileUpdateUrl' and name in [n for n, _, _ in config_files()]:
                with open(os.path.join(ARGS.config, name), 'rb') as f:
                    return self.answer(200, f.read(), 'text/xml; charset=utf-8')
            return self.answer(404, 'Unknown redirect.\n', 'text/plain')
        page = search_page(self.url())
        if page is None:
            return self.answer(404, 'The stand-in does not serve %s\n' % html.escape(self.url()), 'text/plain')
        self.answer(200, page)

    def do_POST(self):
        body = self.rfile.read(int(self.headers.get('Content-Length') or 0))
        u = urlsplit(self.url())
        ns, ops = SERVICES.get(u.path.lower(), (None, {})) if u.hostname == VENDOR else (None, {})
        try:
            call = list(ET.fromstring(body).iter('{http://schemas.xmlsoap.org/soap/envelope/}Body'))[0][0]
            op = call.tag.split('}')[-1]
            request = call[0] if op == 'Authenticate' else call
            reply = soap_reply(op, ns, ops[op](request))
        except Exception as e:  # no such endpoint or operation, or a malformed request
            fault = '<soap:Fault><faultcode>soap:Client</faultcode><faultstring>%s</faultstring></soap:Fault>' % escape(repr(e))
            return self.answer(500, SOAP.format(fault), 'text/xml; charset=utf-8')
        self.answer(200, reply, 'text/xml; charset=utf-8')


if __name__ == '__main__':
    p = argparse.ArgumentParser(description='Stand-in for eBay and the vendor servers, used as an HTTP proxy.')
    p.add_argument('--port', type=int, default=8080)
    p.add_argument('--config', default=os.path.join(HERE, '..', 'Certes.AuctionSearcher.Client', 'config'))
    p.add_argument('--reports', default=os.path.join(tempfile.gettempdir(), 'auctions-error-reports.txt'))
    ARGS = p.parse_args()
    server = ThreadingHTTPServer(('127.0.0.1', ARGS.port), Handler)
    print('listening on 127.0.0.1:%d' % server.server_address[1], flush=True)

    def watch_parent(parent=os.getppid()):  # stop with the process that started it (e.g. a test run that died)
        while os.getppid() == parent:
            time.sleep(1)
        server.shutdown()
    threading.Thread(target=watch_parent, daemon=True).start()
    try:
        server.serve_forever()
    except KeyboardInterrupt:
        pass
