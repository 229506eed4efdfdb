/* Stand-in for the ActiveT ActiveX control and for the COM activation that creates it, so that the
 * interop assembly runs under Mono on Linux, which loads this library for "ole32.dll". Not the real
 * control: SetData keeps each Format's text, GetData hands it back, Start raises TraceEvent(Format,
 * text) on every advised sink, GetIPTracers lists the texts, one a line. */
#include <stdint.h>
#include <stdlib.h>
#include <string.h>

typedef int32_t HRESULT;
typedef uint16_t *BSTR;
typedef struct { uint32_t d1; uint16_t d2, d3; uint8_t d4[8]; } GUID;
typedef void **Interface; /* a pointer to a table of function pointers */

#define E_NOTIMPL ((HRESULT)0x80004001)
#define E_NOINTERFACE ((HRESULT)0x80004002)
#define REGDB_E_CLASSNOTREG ((HRESULT)0x80040154)
#define CONNECT_E_NOCONNECTION ((HRESULT)0x80040200)

static const GUID CLSID_ActiveT = {0x68385E69, 0xC276, 0x4EC1, {0xAC, 0xE0, 0x2E, 0xA6, 0xC8, 0x31, 0xB1, 0x2A}};
static const GUID IID_DActiveT = {0x1FD306A9, 0x3B40, 0x4211, {0x96, 0x17, 0x1D, 0xFF, 0x41, 0x35, 0xFC, 0xAA}};
static const GUID IID_DActiveTEvents = {0x28DE3209, 0x38D9, 0x4A8A, {0xA1, 0x44, 0x06, 0x72, 0x6A, 0xA9, 0x99, 0x77}};
static const GUID IID_IUnknown = {0, 0, 0, {0xC0, 0, 0, 0, 0, 0, 0, 0x46}};
static const GUID IID_IDispatch = {0x00020400, 0, 0, {0xC0, 0, 0, 0, 0, 0, 0, 0x46}};
static const GUID IID_IConnectionPointContainer = {0xB196B284, 0xBAB4, 0x101A, {0xB6, 0x9C, 0, 0xAA, 0, 0x34, 0x1D, 0x07}};
static const GUID IID_IConnectionPoint = {0xB196B286, 0xBAB4, 0x101A, {0xB6, 0x9C, 0, 0xAA, 0, 0x34, 0x1D, 0x07}};

typedef struct Text { struct Text *next; short format; BSTR text; } Text;
typedef struct Sink { struct Sink *next; uint32_t cookie; Interface *events; } Sink;
typedef struct Iface { void **table; struct Control *control; } Iface;

/* One object, three interfaces: _DActiveT, IConnectionPointContainer and its one connection point,
 * which Mono must see as an object of its own, so its IUnknown is itself. */
typedef struct Control {
    Iface dispatch, container, point;
    long refs;
    Text *texts;
    Sink *sinks;
    uint32_t lastCookie;
} Control;

static int same(const GUID *a, const GUID *b) { return memcmp(a, b, sizeof(GUID)) == 0; }

/* A BSTR as Mono has it: UTF-16 text after its byte length, the block from malloc. */
static BSTR bstr(const uint16_t *chars, uint32_t bytes)
{
    char *p = calloc(1, 4 + bytes + 2);
    memcpy(p, &bytes, 4);
    if (chars)
        memcpy(p + 4, chars, bytes);
    return (BSTR)(p + 4);
}

static uint32_t bstrBytes(BSTR b) { return b ? ((uint32_t *)b)[-1] : 0; }

static BSTR copy(BSTR b) { return bstr(b, bstrBytes(b)); }

static void freeBstr(BSTR b) { free((char *)b - 4); }

static void release(Interface *i) { ((uint32_t (*)(Interface *))(*i)[2])(i); }

static uint32_t AddRef(Iface *i) { return ++i->control->refs; }

static uint32_t Release(Iface *i)
{
    Control *c = i->control;
    if (--c->refs > 0)
        return c->refs;
    while (c->texts) {
        Text *t = c->texts;
        c->texts = t->next;
        freeBstr(t->text);
        free(t);
    }
    while (c->sinks) {
        Sink *s = c->sinks;
        c->sinks = s->next;
        release(s->events);
        free(s);
    }
    free(c);
    return 0;
}

static HRESULT QueryInterface(Iface *i, const GUID *iid, void **out)
{
    Control *c = i->control;
    if (i == &c->point)
        *out = same(iid, &IID_IUnknown) || same(iid, &IID_IConnectionPoint) ? i : NULL;
    else if (same(iid, &IID_IUnknown) || same(iid, &IID_IDispatch) || same(iid, &IID_DActiveT))
        *out = &c->dispatch;
    else
        *out = same(iid, &IID_IConnectionPointContainer) ? &c->container : NULL;
    if (!*out)
        return E_NOINTERFACE;
    AddRef(i);
    return 0;
}

static HRESULT NotImplemented(void) { return E_NOTIMPL; }

/* The link that holds the Format's text, or the empty one at the end where it would go. */
static Text **find(Control *c, short format)
{
    Text **t = &c->texts;
    while (*t && (*t)->format != format)
        t = &(*t)->next;
    return t;
}

/* _DActiveT: after IUnknown's and IDispatch's entries, Start, Stop, GetData, SetData, GetIPTracers. */
static short Start(Iface *i)
{
    for (Text *t = i->control->texts; t; t = t->next)
        for (Sink *s = i->control->sinks, *next; s; s = next) {
            next = s->next;
            BSTR text = copy(t->text);
            ((void (*)(Interface *, short, BSTR))(*s->events)[7])(s->events, t->format, text);
            freeBstr(text);
        }
    return 0;
}

static short Stop(Iface *i) { (void)i; return 0; }

static BSTR GetData(Iface *i, short format)
{
    Text *t = *find(i->control, format);
    return t ? copy(t->text) : bstr(NULL, 0);
}

static short SetData(Iface *i, short format, BSTR data)
{
    Text **t = find(i->control, format);
    if (!*t) {
        *t = calloc(1, sizeof(Text));
        (*t)->format = format;
    } else
        freeBstr((*t)->text);
    (*t)->text = copy(data);
    return 0;
}

static BSTR GetIPTracers(Iface *i)
{
    uint32_t bytes = 0;
    for (Text *t = i->control->texts; t; t = t->next)
        bytes += bstrBytes(t->text) + (t->next ? 2 : 0);
    BSTR lines = bstr(NULL, bytes), at = lines;
    for (Text *t = i->control->texts; t; t = t->next) {
        memcpy(at, t->text, bstrBytes(t->text));
        at += bstrBytes(t->text) / 2;
        if (t->next)
            *at++ = '\n';
    }
    return lines;
}

/* IConnectionPointContainer: after IUnknown's entries, EnumConnectionPoints, FindConnectionPoint. */
static HRESULT FindConnectionPoint(Iface *i, const GUID *iid, void **out)
{
    *out = same(iid, &IID_DActiveTEvents) ? &i->control->point : NULL;
    if (!*out)
        return CONNECT_E_NOCONNECTION;
    AddRef(i);
    return 0;
}

/* IConnectionPoint: after IUnknown's entries, GetConnectionInterface, GetConnectionPointContainer,
 * Advise, Unadvise, EnumConnections. */
static HRESULT Advise(Iface *i, Interface *sink, uint32_t *cookie)
{
    Interface *events;
    HRESULT hr = ((HRESULT (*)(Interface *, const GUID *, void **))(*sink)[0])(sink, &IID_DActiveTEvents, (void **)&events);
    if (hr != 0)
        return hr;
    Sink *s = calloc(1, sizeof(Sink)), **last = &i->control->sinks;
    s->cookie = *cookie = ++i->control->lastCookie;
    s->events = events;
    while (*last)
        last = &(*last)->next;
    *last = s;
    return 0;
}

static HRESULT Unadvise(Iface *i, uint32_t cookie)
{
    for (Sink **s = &i->control->sinks; *s; s = &(*s)->next)
        if ((*s)->cookie == cookie) {
            Sink *gone = *s;
            *s = gone->next;
            release(gone->events);
            free(gone);
            return 0;
        }
    return CONNECT_E_NOCONNECTION;
}

static void *dispatchTable[] = {QueryInterface, AddRef, Release, NotImplemented, NotImplemented, NotImplemented,
                                NotImplemented, Start, Stop, GetData, SetData, GetIPTracers};
static void *containerTable[] = {QueryInterface, AddRef, Release, NotImplemented, FindConnectionPoint};
static void *pointTable[] = {QueryInterface, AddRef, Release, NotImplemented, NotImplemented, Advise, Unadvise,
                             NotImplemented};

HRESULT CoCreateInstance(const GUID *clsid, void *outer, uint32_t context, const GUID *iid, void **out)
{
    (void)outer, (void)context;
    if (!same(clsid, &CLSID_ActiveT)) {
        *out = NULL;
        return REGDB_E_CLASSNOTREG;
    }
    Control *c = calloc(1, sizeof(Control));
    c->dispatch = (Iface){dispatchTable, c};
    c->container = (Iface){containerTable, c};
    c->point = (Iface){pointTable, c};
    c->refs = 1;
    HRESULT hr = QueryInterface(&c->dispatch, iid, out);
    Release(&c->dispatch);
    return hr;
}
