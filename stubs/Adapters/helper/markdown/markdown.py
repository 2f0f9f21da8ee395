#!/usr/bin/env python3
"""Stand-in for a document helper of ePublisher's Helper Adapter: the helper for Markdown (.md)
documents. It reads one JSON request {"method", "params"} on standard input and writes one JSON
answer {"result", "params", "log"} on standard output, computed from the documents it is given.
PDF and PostScript are rendered by Debian's fop from an XSL-FO version of the text."""
import json
import os
import re
import subprocess
import sys
import tempfile
from xml.sax.saxutils import escape

LINK = re.compile(r'(!?)\[([^\]]*)\]\(([^)\s]+)\)')
BOOK_LINE = re.compile(r'^\s*(?:[-*+]\s+|\d+\.\s+)?\[[^\]]*\]\([^)\s]+\.md\)\s*$')
VARIABLE = re.compile(r'\{\{\s*([\w.-]+)\s*\}\}')
HEADING = re.compile(r'^(#{1,6})\s+(.*)$')
ITEM = re.compile(r'^\s*(?:([-*+])|\d+\.)\s+(.*)$')
INLINE = [(re.compile(r'`([^`]+)`'), r'<code>\1</code>', 'Code'),
          (re.compile(r'\*\*(.+?)\*\*'), r'<strong>\1</strong>', 'Strong'),
          (re.compile(r'(?<![\w*])[*_](.+?)[*_](?![\w*])'), r'<emphasis>\1</emphasis>', 'Emphasis')]


def read(path):
    with open(path, encoding='utf-8') as document:
        return document.read()


def linked_documents(path):
    """The .md documents that the document links to, as full paths."""
    folder = os.path.dirname(os.path.abspath(path))
    return [os.path.normpath(os.path.join(folder, target))
            for image, text, target in LINK.findall(read(path)) if not image and target.endswith('.md')]


def blocks(text):
    """The document's blocks: (kind, detail, lines), kind one of heading, paragraph, list, code, table."""
    result, lines = [], text.splitlines()
    index = 0
    while index < len(lines):
        line = lines[index]
        if line.startswith('```'):
            end = next((i for i in range(index + 1, len(lines)) if lines[i].startswith('```')), len(lines))
            result.append(('code', None, lines[index + 1:end]))
            index = end + 1
            continue
        heading, item = HEADING.match(line), ITEM.match(line)
        if heading:
            result.append(('heading', len(heading.group(1)), [heading.group(2)]))
        elif item:
            kind = 'bullet' if item.group(1) else 'number'
            if result and result[-1][0] == 'list' and result[-1][1] == kind and index and lines[index - 1].strip():
                result[-1][2].append(item.group(2))
            else:
                result.append(('list', kind, [item.group(2)]))
        elif line.strip().startswith('|'):
            cells = [cell.strip() for cell in line.strip().strip('|').split('|')]
            if not all(re.fullmatch(r':?-+:?', cell) for cell in cells):
                if result and result[-1][0] == 'table' and lines[index - 1].strip().startswith('|'):
                    result[-1][2].append(cells)
                else:
                    result.append(('table', None, [cells]))
        elif line.strip():
            if result and result[-1][0] == 'paragraph' and lines[index - 1].strip():
                result[-1][2].append(line.strip())
            else:
                result.append(('paragraph', None, [line.strip()]))
        index += 1
    return result


def inline_xml(text):
    """The text as XML, its links, images, variables, code, strong and emphasis marked up."""
    def link(match):
        if match.group(1):
            return '<image src="%s" alt="%s"/>' % (match.group(3), match.group(2))
        return '<link href="%s">%s</link>' % (match.group(3), match.group(2))
    xml = LINK.sub(link, escape(text, {'"': '&quot;'}))
    xml = VARIABLE.sub(r'<variable name="\1"/>', xml)
    for pattern, replacement, style in INLINE:
        xml = pattern.sub(replacement, xml)
    return xml


def document_xml(path):
    parts = []
    for kind, detail, lines in blocks(read(path)):
        if kind == 'heading':
            parts.append('<heading level="%d">%s</heading>' % (detail, inline_xml(lines[0])))
        elif kind == 'paragraph':
            parts.append('<paragraph>%s</paragraph>' % inline_xml(' '.join(lines)))
        elif kind == 'list':
            items = ''.join('<item>%s</item>' % inline_xml(line) for line in lines)
            parts.append('<list type="%s">%s</list>' % (detail, items))
        elif kind == 'code':
            parts.append('<code>%s</code>' % escape('\n'.join(lines)))
        else:
            rows = ''.join('<row>%s</row>' % ''.join('<cell>%s</cell>' % inline_xml(cell) for cell in row) for row in lines)
            parts.append('<table>%s</table>' % rows)
    return ('<?xml version="1.0" encoding="utf-8"?>\n'
            '<document source="%s">\n%s\n</document>\n' % (escape(path, {'"': '&quot;'}), '\n'.join(parts)))


def components(paths):
    found = {'paragraphStyles': set(), 'characterStyles': set(), 'tableStyles': set(),
             'graphicStyles': set(), 'variables': set()}
    for path in paths:
        text = read(path)
        for kind, detail, lines in blocks(text):
            style = {'heading': 'Heading %s' % detail, 'paragraph': 'Paragraph', 'code': 'Code Block',
                     'list': 'List %s' % str(detail).title(), 'table': 'Table Cell'}[kind]
            found['paragraphStyles'].add(style)
            if kind == 'table':
                found['tableStyles'].add('Table')
            flat = ' '.join(cell for line in lines for cell in (line if isinstance(line, list) else [line]))
            if kind != 'code':
                for pattern, replacement, character_style in INLINE:
                    if pattern.search(flat):
                        found['characterStyles'].add(character_style)
                    flat = pattern.sub(replacement, flat)
        if any(image for image, alt, target in LINK.findall(text)):
            found['graphicStyles'].add('Image')
        found['variables'].update(VARIABLE.findall(text))
    return {name: sorted(values) for name, values in found.items()}


def fo(path, page_number_offset=0):
    """The document as XSL-FO: a block a line, headings in bold."""
    flows = []
    for kind, detail, lines in blocks(read(path)):
        for line in lines:
            text = escape(' | '.join(line) if isinstance(line, list) else line)
            if kind == 'heading':
                flows.append('<block font-weight="bold" font-size="%dpt" space-after="6pt">%s</block>' % (22 - 2 * detail, text))
            else:
                flows.append('<block font-family="%s" space-after="4pt">%s</block>' % ('monospace' if kind == 'code' else 'serif', text))
    return ('<?xml version="1.0" encoding="utf-8"?>\n<root xmlns="http://www.w3.org/1999/XSL/Format">'
            '<layout-master-set><simple-page-master master-name="page" page-width="210mm" page-height="297mm" margin="20mm">'
            '<region-body/></simple-page-master></layout-master-set>'
            '<page-sequence master-reference="page" initial-page-number="%d"><flow flow-name="xsl-region-body">%s'
            '</flow></page-sequence></root>' % (page_number_offset + 1, ''.join(flows) or '<block/>'))


def render(path, output, kind, page_number_offset=0):
    """Renders the document with fop as kind ("pdf" or "ps"); answers fop's log where it failed."""
    with tempfile.NamedTemporaryFile('w', suffix='.fo', encoding='utf-8', delete=False) as source:
        source.write(fo(path, page_number_offset))
    try:
        run = subprocess.run(['fop', '-q', '-fo', source.name, '-' + kind, output], capture_output=True, text=True)
        return None if run.returncode == 0 and os.path.exists(output) else (run.stderr or run.stdout)
    finally:
        os.unlink(source.name)


def answer(method, params):
    if method == 'get-file-includes':
        return {'result': True, 'params': {'includes': linked_documents(params['filePathList'][0])}}
    if method == 'get-book-components':
        path = params['documentPath']
        lines = [line for line in read(path).splitlines() if line.strip()]
        if lines and all(BOOK_LINE.match(line) for line in lines):
            return {'result': True, 'params': {'filesList': linked_documents(path)}}
        return {'result': False}
    if method == 'get-document-components':
        return {'result': True, 'params': components(params['filePathList'])}
    if method == 'generate-xml':
        with open(params['xmlPath'], 'w', encoding='utf-8') as xml:
            xml.write(document_xml(params['documentPath']))
        return {'result': True}
    if method == 'duplicate-document-and-apply-settings':
        values = params.get('variables') or {}
        text = VARIABLE.sub(lambda match: str(values.get(match.group(1), match.group(0))), read(params['documentPath']))
        with open(params['duplicateDocumentPath'], 'w', encoding='utf-8') as copy:
            copy.write(text)
        return {'result': True}
    if method == 'generate-pdf':
        log = render(params['documentPath'], params['pdfFilePath'], 'pdf')
        return {'result': False, 'log': log} if log else {'result': True}
    if method == 'generate-postscript-for-pdf':
        output = params['postscriptFilePath']
        log = render(params['documentPath'], output, 'ps', params.get('pageNumberOffset') or 0)
        if log:
            return {'result': 0, 'log': log}
        with open(output, encoding='latin-1') as postscript:
            pages = re.findall(r'^%%Pages: (\d+)', postscript.read(), re.M)
        return {'result': int(pages[-1]) if pages else 0}
    return {'result': False, 'log': 'markdown helper: no method %s' % method}


def main():
    request = json.load(sys.stdin)
    try:
        result = answer(request.get('method'), request.get('params') or {})
    except (OSError, KeyError, IndexError, TypeError) as error:
        result = {'result': False, 'log': 'markdown helper: %s failed: %s' % (request.get('method'), error)}
    sys.stdout.write(json.dumps(result) + '\n')
    sys.stdout.flush()


if __name__ == '__main__':
    main()
