/* Stand-in for the runtime and its native StudioToolkit.dll (built as libStudioToolkit.so).
 * It holds a small runtime in the process: typed tags with alarm limits and history, alarm
 * watchers and acks, trend history, users with security level ranges, a web folder and a small
 * expression engine, seeded from the project folder named by STUDIO_PROJECT (project.txt).
 * It accepts connections to this machine only, at the project's port. */
#define _GNU_SOURCE
#include "StudioToolkit.h"
#include <ctype.h>
#include <pthread.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>

#define MAX_TAGS 256
#define MAX_USERS 32
#define MAX_TASKS 64
#define MAX_ALARMS 256
#define MAX_WATCHERS 16
#define MAX_TEXTS 64
#define TEXT 256

typedef struct { int64_t time; double value; } Sample;
typedef struct {
    char name[64];
    int type; /* 0 integer, 1 real, 2 boolean, 3 string */
    double value;
    char text[TEXT];
    int64_t time;
    int hasLimit[4];
    double limit[4]; /* HiHi, Hi, Lo, LoLo */
    Sample *history;
    int historyCount, historyCap;
} Tag;
typedef struct { char name[32], pwd[32]; int rtMin, rtMax, cfMin, cfMax; } User;
typedef struct { int used; CUniMessage *queue; int count, cap; } Task;
typedef struct { int task, tag; CUniMessage msg; } Event;
typedef struct { char name[64]; CAlarmItem *queue; int head, count, cap; int lost; uint32_t timeoutMs; int64_t lastPoll; } Watcher;
typedef struct { int lang; char msg[TEXT], text[TEXT]; } Text;
typedef struct { int alive; } Connection;

static pthread_mutex_t lock = PTHREAD_RECURSIVE_MUTEX_INITIALIZER_NP;
static int loaded, port = 1234, userCount, tagCount, alarmCount, textCount, liveConnections;
static char webDir[1024];
static u16 webPath[1024];
static Tag tags[MAX_TAGS];
static User users[MAX_USERS];
static Task tasks[MAX_TASKS];
static Event *events;
static int eventCount, eventCap;
static CAlarmItem alarms[MAX_ALARMS], snapshot[MAX_ALARMS];
static int snapshotCount;
static Watcher watchers[MAX_WATCHERS];
static Text texts[MAX_TEXTS];
static User *logon;
static const char *alarmNames[4] = {"HiHi", "Hi", "Lo", "LoLo"};
static const uint16_t alarmTypes[4] = {1, 2, 4, 8};

/* ---- helpers ---- */
static void toUtf8(const u16 *s, char *out, int max)
{
    int n = 0;
    for (; s && *s && n < max - 4; s++) {
        unsigned c = *s;
        if (c < 0x80) out[n++] = (char)c;
        else if (c < 0x800) { out[n++] = (char)(0xC0 | c >> 6); out[n++] = (char)(0x80 | (c & 63)); }
        else { out[n++] = (char)(0xE0 | c >> 12); out[n++] = (char)(0x80 | (c >> 6 & 63)); out[n++] = (char)(0x80 | (c & 63)); }
    }
    out[n] = 0;
}

static int toUtf16(const char *s, u16 *out, int max)
{
    const unsigned char *p = (const unsigned char *)s;
    int n = 0;
    while (*p && n < max - 1) {
        unsigned c = *p++;
        if (c >= 0xE0 && p[0] && p[1]) { c = (c & 15) << 12 | (p[0] & 63) << 6 | (p[1] & 63); p += 2; }
        else if (c >= 0xC0 && p[0]) { c = (c & 31) << 6 | (p[0] & 63); p++; }
        out[n++] = (u16)c;
    }
    out[n] = 0;
    return n;
}

static u16 *dupUtf16(const u16 *s)
{
    size_t n = 0;
    while (s[n]) n++;
    u16 *r = malloc((n + 1) * 2);
    memcpy(r, s, (n + 1) * 2);
    return r;
}

static int64_t now(void)
{
    struct timespec ts;
    clock_gettime(CLOCK_REALTIME, &ts);
    return ((int64_t)ts.tv_sec + 11644473600LL) * 10000000LL + ts.tv_nsec / 100;
}

static FILETIME fileTime(int64_t t) { FILETIME f = {(uint32_t)t, (uint32_t)(t >> 32)}; return f; }

static int findTag(const char *name)
{
    for (int i = 0; i < tagCount; i++)
        if (strcasecmp(tags[i].name, name) == 0) return i + 1;
    return 0;
}

static void format(int t, char *out)
{
    Tag *g = &tags[t - 1];
    if (g->type == 3) strcpy(out, g->text);
    else if (g->type == 1) snprintf(out, TEXT, "%.15g", g->value);
    else snprintf(out, TEXT, "%lld", (long long)g->value);
}

/* ---- alarms ---- */
static void queueAlarm(const CAlarmItem *a)
{
    for (int w = 0; w < MAX_WATCHERS; w++) {
        Watcher *x = &watchers[w];
        if (!x->name[0] || x->lost) continue;
        if (x->count == x->cap) { x->lost = 1; continue; }
        x->queue[(x->head + x->count++) % x->cap] = *a;
    }
}

static CAlarmItem *findAlarm(int tag, int kind)
{
    for (int i = 0; i < alarmCount; i++)
        if (alarms[i].tagId == tag && alarms[i].type == alarmTypes[kind]) return &alarms[i];
    return NULL;
}

static void dropAlarm(CAlarmItem *a)
{
    *a = alarms[--alarmCount];
}

static void checkLimits(int t, double previous)
{
    Tag *g = &tags[t - 1];
    int64_t ts = now();
    for (int k = 0; k < 4; k++) {
        if (!g->hasLimit[k]) continue;
        int on = k < 2 ? g->value >= g->limit[k] : g->value <= g->limit[k];
        CAlarmItem *a = findAlarm(t, k);
        if (on && (!a || !a->active)) {
            if (!a) {
                if (alarmCount == MAX_ALARMS) continue;
                a = &alarms[alarmCount++];
                memset(a, 0, sizeof *a);
                a->tagId = (uint16_t)t;
                a->type = alarmTypes[k];
                a->priority = (uint32_t)(4 - k / 2 * 2 - k % 2);
                a->group = 1;
                toUtf16(g->name, a->tagName, 64);
                char msg[TEXT];
                snprintf(msg, sizeof msg, "%s %s alarm", g->name, alarmNames[k]);
                toUtf16(msg, a->message, 128);
            }
            a->active = 1;
            a->ackReq = 1;
            a->startTime = a->eventTime = fileTime(ts);
            a->stopTime = a->ackTime = fileTime(0);
            a->eventState = 0;
            a->value = g->value;
            a->previousValue = previous;
            queueAlarm(a);
        } else if (!on && a && a->active) {
            a->active = 0;
            a->stopTime = a->eventTime = fileTime(ts);
            a->eventState = 2;
            a->value = g->value;
            a->previousValue = previous;
            queueAlarm(a);
            if (!a->ackReq) dropAlarm(a);
        }
    }
}

/* ---- tags ---- */
static void notify(int t)
{
    for (int i = 0; i < eventCount; i++) {
        Task *k = &tasks[events[i].task];
        if (events[i].tag != t || !k->used) continue;
        if (k->count == k->cap) {
            k->cap = k->cap ? k->cap * 2 : 64;
            k->queue = realloc(k->queue, k->cap * sizeof(CUniMessage));
        }
        k->queue[k->count++] = events[i].msg;
    }
}

/* Converts to the tag's type; text that is no number leaves a numeric tag unchanged. */
static int writeTag(int t, const char *text)
{
    if (t < 1 || t > tagCount) return 0;
    Tag *g = &tags[t - 1];
    double previous = g->value;
    if (g->type == 3) {
        snprintf(g->text, TEXT, "%s", text);
    } else {
        char *end;
        double v = strtod(text, &end);
        while (isspace((unsigned char)*end)) end++;
        if (end == text || *end) return 0;
        g->value = g->type == 1 ? v : g->type == 2 ? (v != 0) : (double)(long long)v;
    }
    g->time = now();
    if (g->historyCount == g->historyCap) {
        g->historyCap = g->historyCap ? g->historyCap * 2 : 16;
        g->history = realloc(g->history, g->historyCap * sizeof(Sample));
    }
    g->history[g->historyCount++] = (Sample){g->time, g->value};
    checkLimits(t, previous);
    notify(t);
    return 1;
}

/* ---- project ---- */
static void load(void)
{
    if (loaded) return;
    loaded = 1;
    const char *dir = getenv("STUDIO_PROJECT");
    if (!dir || !*dir) dir = DEFAULT_PROJECT;
    char path[1200], line[512];
    snprintf(webDir, sizeof webDir, "%s/Web", dir);
    snprintf(path, sizeof path, "%s/project.txt", dir);
    FILE *f = fopen(path, "r");
    if (!f) return;
    while (fgets(line, sizeof line, f)) {
        char a[64] = "", b[64] = "", rest[TEXT] = "";
        line[strcspn(line, "\r\n")] = 0;
        if (sscanf(line, "port %d", &port) == 1) continue;
        if (sscanf(line, "web %1023s", path) == 1) { snprintf(webDir, sizeof webDir, "%s/%s", dir, path); continue; }
        if (sscanf(line, "tag %63s %63s %255[^\n]", a, b, rest) >= 2 && tagCount < MAX_TAGS) {
            Tag *g = &tags[tagCount++];
            snprintf(g->name, sizeof g->name, "%s", a);
            g->type = !strcmp(b, "real") ? 1 : !strcmp(b, "boolean") ? 2 : !strcmp(b, "string") ? 3 : 0;
            char *value = rest, *limits = strstr(rest, " limits ");
            if (limits) {
                *limits = 0;
                for (int k = 0; k < 4; k++) {
                    char key[16], *p;
                    snprintf(key, sizeof key, "%s=", alarmNames[k]);
                    for (p = strstr(limits + 8, key); p && p > limits + 8 && p[-1] != ' '; p = strstr(p + 1, key)) ;
                    if (p) { g->hasLimit[k] = 1; g->limit[k] = atof(p + strlen(key)); }
                }
            }
            snprintf(g->text, TEXT, "%s", value);
            g->value = atof(value);
            g->time = now();
            continue;
        }
        User *u = &users[userCount];
        if (userCount < MAX_USERS && sscanf(line, "user %31s %31s %d %d %d %d", u->name, u->pwd, &u->rtMin, &u->rtMax, &u->cfMin, &u->cfMax) == 6) {
            userCount++;
            continue;
        }
        Text *x = &texts[textCount];
        if (textCount < MAX_TEXTS && sscanf(line, "text %d %255[^|]|%255[^\n]", &x->lang, x->msg, x->text) == 3) textCount++;
    }
    fclose(f);
    char real[1024];
    if (realpath(webDir, real)) snprintf(webDir, sizeof webDir, "%s", real);
    toUtf16(webDir, webPath, 1024);
}

/* ---- connection ---- */
int StudioEnableContainer(void) { pthread_mutex_lock(&lock); load(); pthread_mutex_unlock(&lock); return 1; }
void StudioDisableContainer(void) { }

uint32_t StudioSetCredential(const u16 *user, const u16 *pwd, int32_t hash)
{
    (void)user; (void)pwd; (void)hash;
    return 0;
}

int32_t StudioConnect2(const u16 *host, int32_t p, const u16 *proxy, int32_t proxyPort, const u16 *gateway, int32_t polling, void **h)
{
    (void)proxy; (void)proxyPort; (void)gateway; (void)polling;
    char name[256];
    if (!host || !h) return 1;
    pthread_mutex_lock(&lock);
    load();
    toUtf8(host, name, sizeof name);
    int ok = (!strcmp(name, "127.0.0.1") || !strcasecmp(name, "localhost")) && p == port;
    if (ok) {
        Connection *c = malloc(sizeof *c);
        c->alive = 1;
        *h = c;
        liveConnections++;
    }
    pthread_mutex_unlock(&lock);
    return ok ? 0 : 2;
}

int32_t StudioSetCurrentConnection(void *h) { (void)h; return 0; }

/* The handle stays allocated, marked dead, so a late call with it is harmless. */
void StudioDisconnectEx(void *h)
{
    pthread_mutex_lock(&lock);
    if (h && ((Connection *)h)->alive == 1) { ((Connection *)h)->alive = 0; liveConnections--; }
    pthread_mutex_unlock(&lock);
}

uint32_t StudioGetLastError(void *h) { return h && ((Connection *)h)->alive == 1 ? 0 : 1; }

void StudioMemFree(void *p) { free(p); }

/* ---- tags ---- */
int32_t DBGetVar(CVar *v, const u16 *name)
{
    char n[128];
    toUtf8(name, n, sizeof n);
    pthread_mutex_lock(&lock);
    load();
    v->m_nVar = (int16_t)findTag(n);
    v->m_nIndex = 0;
    v->m_nVal1 = 0;
    pthread_mutex_unlock(&lock);
    return v->m_nVar;
}

u16 *UNReadString(const CVar *v, u16 *buf, int32_t max)
{
    char text[TEXT] = "";
    pthread_mutex_lock(&lock);
    if (v->m_nVar > 0 && v->m_nVar <= tagCount) format(v->m_nVar, text);
    pthread_mutex_unlock(&lock);
    toUtf16(text, buf, max);
    return dupUtf16(buf);
}

void UNWriteStringAsUser(const CVar *v, const u16 *value, int32_t task, const u16 *user, const u16 *station)
{
    (void)task; (void)user; (void)station;
    char text[TEXT];
    toUtf8(value, text, sizeof text);
    pthread_mutex_lock(&lock);
    writeTag(v->m_nVar, text);
    pthread_mutex_unlock(&lock);
}

void UNWriteString(const CVar *v, const u16 *value, int32_t task) { UNWriteStringAsUser(v, value, task, NULL, NULL); }

void UNReadStringBlock(const CVar *v, int32_t n, u16 **values, int32_t max, uint16_t *quality, FILETIME *times)
{
    pthread_mutex_lock(&lock);
    for (int i = 0; i < n; i++) {
        char text[TEXT] = "";
        int t = v[i].m_nVar, known = t > 0 && t <= tagCount;
        if (known) format(t, text);
        toUtf16(text, values[i], max);
        quality[i] = known ? 192 : 0;
        times[i] = fileTime(known ? tags[t - 1].time : 0);
    }
    pthread_mutex_unlock(&lock);
}

int32_t UNTaskInit(const u16 *name, void *hwnd, uint32_t flags)
{
    (void)name; (void)hwnd; (void)flags;
    int r = -1;
    pthread_mutex_lock(&lock);
    for (int i = 0; liveConnections && i < MAX_TASKS && r < 0; i++)
        if (!tasks[i].used) { tasks[i].used = 1; tasks[i].count = 0; r = i; }
    pthread_mutex_unlock(&lock);
    return r;
}

void UNTaskEnd(int32_t task)
{
    pthread_mutex_lock(&lock);
    if (task >= 0 && task < MAX_TASKS) {
        tasks[task].used = 0;
        tasks[task].count = 0;
        for (int i = eventCount - 1; i >= 0; i--)
            if (events[i].task == task) events[i] = events[--eventCount];
    }
    pthread_mutex_unlock(&lock);
}

void UNMakeMessage(CUniMessage *m, int32_t task, uint32_t msg, uint16_t wParam, uint32_t lParam, int32_t extra, void *hwnd)
{
    (void)hwnd;
    *m = (CUniMessage){task, msg, wParam, lParam, extra, 0};
}

int32_t UNPrepareEventBlock(int32_t task, const CVar *v, const CUniMessage *m, int32_t n, int32_t enable)
{
    pthread_mutex_lock(&lock);
    if (task < 0 || task >= MAX_TASKS || !tasks[task].used) { pthread_mutex_unlock(&lock); return -1; }
    for (int i = 0; i < n; i++) {
        if (enable) {
            if (eventCount == eventCap) {
                eventCap = eventCap ? eventCap * 2 : 64;
                events = realloc(events, eventCap * sizeof(Event));
            }
            events[eventCount++] = (Event){task, v[i].m_nVar, m[i]};
        } else {
            for (int e = eventCount - 1; e >= 0; e--)
                if (events[e].task == task && events[e].tag == v[i].m_nVar && events[e].msg.lParam == m[i].lParam) {
                    events[e] = events[--eventCount];
                    break;
                }
        }
    }
    pthread_mutex_unlock(&lock);
    return 0;
}

int32_t UNGetMessageBlock(CUniMessage *out, int32_t max, int32_t task)
{
    pthread_mutex_lock(&lock);
    if (task < 0 || task >= MAX_TASKS || !tasks[task].used) { pthread_mutex_unlock(&lock); return -1; }
    Task *k = &tasks[task];
    int n = k->count < max ? k->count : max;
    memcpy(out, k->queue, n * sizeof(CUniMessage));
    memmove(k->queue, k->queue + n, (k->count - n) * sizeof(CUniMessage));
    k->count -= n;
    pthread_mutex_unlock(&lock);
    return n;
}

/* ---- expressions: literals, tags, + - * /, comparisons, SetTagValue(name, value), Toggle(x) ---- */
typedef struct { int isText; double number; char text[TEXT]; } Value;
typedef struct { const char *p; int exec, error; CVar *vars; int varCount, varCap; } Parser;

static Value expr(Parser *s);

static void skip(Parser *s) { while (isspace((unsigned char)*s->p)) s->p++; }

static int accept(Parser *s, const char *op)
{
    skip(s);
    size_t n = strlen(op);
    if (strncmp(s->p, op, n)) return 0;
    s->p += n;
    return 1;
}

static double number(const Value *v) { return v->isText ? atof(v->text) : v->number; }

static Value num(double d) { Value v = {0, d, ""}; return v; }

static void useTag(Parser *s, int t)
{
    for (int i = 0; i < s->varCount; i++) if (s->vars[i].m_nVar == t) return;
    if (s->varCount == s->varCap) {
        s->varCap = s->varCap ? s->varCap * 2 : 4;
        s->vars = realloc(s->vars, s->varCap * sizeof(CVar));
    }
    s->vars[s->varCount++] = (CVar){(int16_t)t, 0, 0};
}

static Value primary(Parser *s)
{
    Value v = num(0);
    skip(s);
    if (accept(s, "(")) {
        v = expr(s);
        if (!accept(s, ")")) s->error = 1;
    } else if (*s->p == '"') {
        const char *e = strchr(++s->p, '"');
        if (!e) { s->error = 1; return v; }
        v.isText = 1;
        snprintf(v.text, TEXT, "%.*s", (int)(e - s->p), s->p);
        s->p = e + 1;
    } else if (isdigit((unsigned char)*s->p) || *s->p == '.') {
        char *e;
        v.number = strtod(s->p, &e);
        s->p = e;
    } else if (isalpha((unsigned char)*s->p) || *s->p == '_') {
        char name[64];
        int n = 0;
        while (*s->p && (isalnum((unsigned char)*s->p) || strchr("_.[]", *s->p)) && n < 63) name[n++] = *s->p++;
        name[n] = 0;
        if (accept(s, "(")) {
            Value a = expr(s), b = num(0);
            if (!strcasecmp(name, "SetTagValue") && accept(s, ",")) {
                b = expr(s);
                int t = findTag(a.text);
                if (!a.isText || !t) s->error = 1;
                else if (s->exec) {
                    char text[TEXT];
                    if (b.isText) snprintf(text, TEXT, "%s", b.text); else snprintf(text, TEXT, "%.15g", b.number);
                    writeTag(t, text);
                }
                v = b;
            } else if (!strcasecmp(name, "Toggle")) {
                v = num(number(&a) == 0);
            } else {
                s->error = 1;
            }
            if (!accept(s, ")")) s->error = 1;
        } else {
            int t = findTag(name);
            if (!t) { s->error = 1; return v; }
            useTag(s, t);
            if (tags[t - 1].type == 3) { v.isText = 1; snprintf(v.text, TEXT, "%s", tags[t - 1].text); }
            else v.number = tags[t - 1].value;
        }
    } else {
        s->error = 1;
    }
    return v;
}

static Value unary(Parser *s)
{
    if (accept(s, "-")) { Value v = unary(s); return num(-number(&v)); }
    return primary(s);
}

static Value term(Parser *s)
{
    Value v = unary(s);
    for (;;) {
        if (accept(s, "*")) { Value r = unary(s); v = num(number(&v) * number(&r)); }
        else if (accept(s, "/")) { Value r = unary(s); double d = number(&r); if (d == 0 && s->exec) s->error = 1; v = num(d ? number(&v) / d : 0); }
        else return v;
    }
}

static Value sum(Parser *s)
{
    Value v = term(s);
    for (;;) {
        if (accept(s, "+")) {
            Value r = term(s);
            if (v.isText || r.isText) {
                char a[TEXT], b[TEXT];
                if (v.isText) strcpy(a, v.text); else snprintf(a, TEXT, "%.15g", v.number);
                if (r.isText) strcpy(b, r.text); else snprintf(b, TEXT, "%.15g", r.number);
                v.isText = 1;
                snprintf(v.text, TEXT, "%s%s", a, b);
            } else v = num(v.number + r.number);
        } else if (accept(s, "-")) { Value r = term(s); v = num(number(&v) - number(&r)); }
        else return v;
    }
}

static Value expr(Parser *s)
{
    static const char *ops[] = {"<=", ">=", "<>", "!=", "==", "<", ">", "="};
    Value v = sum(s);
    for (int i = 0; i < 8; i++) {
        if (!accept(s, ops[i])) continue;
        Value r = sum(s);
        double c = v.isText && r.isText ? strcmp(v.text, r.text) : number(&v) - number(&r);
        int res = i == 0 ? c <= 0 : i == 1 ? c >= 0 : i < 4 ? c != 0 : i == 6 ? c > 0 : i == 5 ? c < 0 : c == 0;
        return num(res);
    }
    return v;
}

static int parse(const char *src, int exec, Value *out, CVar **vars, int *count)
{
    Parser s = {src, exec, 0, NULL, 0, 0};
    Value v = expr(&s);
    skip(&s);
    if (*s.p) s.error = 1;
    if (out) *out = v;
    if (vars) { *vars = s.vars; *count = s.varCount; } else free(s.vars);
    return s.error;
}

int32_t MTCompileBlock(const u16 **src, int32_t n, char **compiled, int32_t *status, CVar **vars, int32_t *counts)
{
    pthread_mutex_lock(&lock);
    for (int i = 0; i < n; i++) {
        char text[1024];
        toUtf8(src[i], text, sizeof text);
        status[i] = parse(text, 0, NULL, &vars[i], &counts[i]);
        compiled[i] = strdup(text);
    }
    pthread_mutex_unlock(&lock);
    return 0;
}

int32_t MTExecuteBlock2(char **compiled, int32_t n, CMathValue *out)
{
    pthread_mutex_lock(&lock);
    for (int i = 0; i < n; i++) {
        Value v;
        memset(&out[i], 0, sizeof out[i]);
        out[i].status = compiled[i] ? parse(compiled[i], 1, &v, NULL, NULL) : 1;
        out[i].type = out[i].status ? -1 : v.isText;
        if (!out[i].status) {
            out[i].number = v.number;
            toUtf16(v.text, out[i].text, 256);
        }
    }
    pthread_mutex_unlock(&lock);
    return 0;
}

u16 *MTGetString(u16 *buf, const CMathValue *v)
{
    char text[TEXT] = "";
    if (v->type == 0) snprintf(text, TEXT, "%.15g", v->number);
    if (v->type == 1) toUtf8(v->text, text, TEXT);
    toUtf16(text, buf, 1024);
    return buf;
}

/* A string expression is text with {Tag} parts replaced by the tags' values. */
static void expand(const char *src, char *out, int max, CVar **vars, int *count)
{
    Parser s = {src, 0, 0, NULL, 0, 0};
    int n = 0;
    while (*src && n < max - 1) {
        const char *e = *src == '{' ? strchr(src, '}') : NULL;
        if (!e) { out[n++] = *src++; continue; }
        char name[64], text[TEXT] = "";
        snprintf(name, sizeof name, "%.*s", (int)(e - src - 1), src + 1);
        int t = findTag(name);
        if (t) { useTag(&s, t); format(t, text); }
        n += snprintf(out + n, max - n, "%s", text);
        if (n > max - 1) n = max - 1;
        src = e + 1;
    }
    out[n] = 0;
    if (vars) { *vars = s.vars; *count = s.varCount; } else free(s.vars);
}

int32_t UNGetVarsInStringBlock(const u16 **src, int32_t n, CVar **vars, int32_t *counts)
{
    pthread_mutex_lock(&lock);
    for (int i = 0; i < n; i++) {
        char text[1024], out[1024];
        toUtf8(src[i], text, sizeof text);
        expand(text, out, sizeof out, &vars[i], &counts[i]);
    }
    pthread_mutex_unlock(&lock);
    return 0;
}

int32_t UNExecuteStringBlock(const u16 **src, int32_t n, u16 **out, int32_t max)
{
    pthread_mutex_lock(&lock);
    for (int i = 0; i < n; i++) {
        char text[1024], result[1024];
        toUtf8(src[i], text, sizeof text);
        expand(text, result, sizeof result, NULL, NULL);
        toUtf16(result, out[i], max);
    }
    pthread_mutex_unlock(&lock);
    return 0;
}

/* ---- alarm watchers ---- */
static Watcher *findWatcher(const u16 *name)
{
    char n[64];
    toUtf8(name, n, sizeof n);
    for (int i = 0; i < MAX_WATCHERS; i++)
        if (!strcmp(watchers[i].name, n)) return &watchers[i];
    return NULL;
}

int32_t ALWatcherRegister(const u16 *name, uint32_t timeoutMs, uint32_t queueSize)
{
    pthread_mutex_lock(&lock);
    Watcher *w = findWatcher(name);
    for (int i = 0; !w && i < MAX_WATCHERS; i++)
        if (!watchers[i].name[0]) { w = &watchers[i]; toUtf8(name, w->name, sizeof w->name); }
    if (w) {
        free(w->queue);
        w->cap = queueSize ? (int)queueSize : 1;
        w->queue = malloc(w->cap * sizeof(CAlarmItem));
        w->head = w->count = w->lost = 0;
        w->timeoutMs = timeoutMs;
        w->lastPoll = now();
    }
    pthread_mutex_unlock(&lock);
    return w ? 0 : -1;
}

int32_t ALRegisterWatcherQueue(const u16 *name, uint32_t timeoutMs, uint32_t queueSize) { return ALWatcherRegister(name, timeoutMs, queueSize); }

int32_t ALWatcherUnregister(const u16 *name)
{
    pthread_mutex_lock(&lock);
    Watcher *w = findWatcher(name);
    if (w) { free(w->queue); memset(w, 0, sizeof *w); }
    pthread_mutex_unlock(&lock);
    return w ? 0 : -1;
}

/* 1 an item, 0 empty, -1 the watcher is lost (unpolled past its timeout, or its queue overflowed). */
int32_t ALWatcherDequeueAlarm(const u16 *name, CAlarmItem *out)
{
    int r = -1;
    pthread_mutex_lock(&lock);
    Watcher *w = findWatcher(name);
    if (w) {
        int64_t t = now();
        if (t - w->lastPoll > (int64_t)w->timeoutMs * 10000) w->lost = 1;
        w->lastPoll = t;
        if (!w->lost) {
            r = w->count > 0;
            if (r) { *out = w->queue[w->head]; w->head = (w->head + 1) % w->cap; w->count--; }
        }
    }
    pthread_mutex_unlock(&lock);
    return r;
}

int32_t ALGetListAlarmSize(void)
{
    pthread_mutex_lock(&lock);
    memcpy(snapshot, alarms, alarmCount * sizeof(CAlarmItem));
    snapshotCount = alarmCount;
    pthread_mutex_unlock(&lock);
    return snapshotCount;
}

CAlarmItem *ALGetAlarmItem(int32_t i) { return i >= 0 && i < snapshotCount ? &snapshot[i] : NULL; }

FILETIME *ALGetEventTimeFromItem(CAlarmItem *a, int32_t *state)
{
    if (state) *state = a->eventState;
    return &a->eventTime;
}

static int tokenIn(const char *list, const char *word)
{
    size_t n = strlen(word);
    for (const char *p = list; (p = strstr(p, word)); p += n)
        if ((p == list || strchr(" ,;", p[-1])) && (!p[n] || strchr(" ,;", p[n]))) return 1;
    return 0;
}

/* 0 ok, 1 the user may not acknowledge, 2 no alarm manager (no limits in the project), 3 error. */
int32_t ALAckAlarms(const u16 *tagList, const u16 *types, const u16 *comment, const u16 *user, const u16 *station)
{
    char tag[64], kinds[128], who[32];
    if (!tagList) return 3;
    toUtf8(tagList, tag, sizeof tag);
    toUtf8(types, kinds, sizeof kinds);
    toUtf8(user, who, sizeof who);
    pthread_mutex_lock(&lock);
    int r = 2;
    for (int t = 0; t < tagCount; t++)
        for (int k = 0; k < 4; k++) if (tags[t].hasLimit[k]) r = 0;
    int known = !who[0];
    for (int u = 0; u < userCount; u++) if (!strcmp(users[u].name, who)) known = 1;
    if (!r && !known) r = 1;
    for (int i = alarmCount - 1; !r && i >= 0; i--) {
        CAlarmItem *a = &alarms[i];
        int k = a->type == 1 ? 0 : a->type == 2 ? 1 : a->type == 4 ? 2 : 3;
        if (!a->ackReq || (tag[0] && strcasecmp(tags[a->tagId - 1].name, tag)) || (kinds[0] && !tokenIn(kinds, alarmNames[k]))) continue;
        a->ackReq = 0;
        a->ackTime = a->eventTime = fileTime(now());
        a->eventState = 1;
        char c[TEXT];
        toUtf8(comment, c, TEXT);
        a->comment.length = (uint32_t)toUtf16(c, a->comment.text, 256);
        toUtf16(who, a->userName, 32);
        if (station) { char s[64]; toUtf8(station, s, sizeof s); toUtf16(s, a->station, 32); }
        queueAlarm(a);
        if (!a->active) dropAlarm(a);
    }
    pthread_mutex_unlock(&lock);
    return r;
}

/* ---- trends ---- */
typedef struct { uint8_t *data; int size, cap; } Buffer;

static void put(Buffer *b, const void *p, int n)
{
    if (b->size + n > b->cap) { b->cap = (b->size + n) * 2; b->data = realloc(b->data, b->cap); }
    memcpy(b->data + b->size, p, n);
    b->size += n;
}

static void putInt(Buffer *b, int32_t v) { put(b, &v, 4); }

int32_t TRGetSamplesBuffer(const u16 *tagList, const FILETIME *start, const FILETIME *end, int32_t numSamples, int32_t shortTO, int32_t longTO, int32_t *size, uint8_t **buf)
{
    (void)shortTO; (void)longTO;
    char list[1024];
    if (!tagList || !start || !end || !size || !buf || numSamples <= 0) return 4;
    int64_t from = (int64_t)start->dwHighDateTime << 32 | start->dwLowDateTime;
    int64_t to = (int64_t)end->dwHighDateTime << 32 | end->dwLowDateTime;
    if (from > to) return 4;
    toUtf8(tagList, list, sizeof list);
    Buffer b = {0};
    int count = 0;
    for (char *p = list; *p; p += strcspn(p, ";"), p += !!*p) count++;
    putInt(&b, 1);
    putInt(&b, count);
    pthread_mutex_lock(&lock);
    for (char *name = strtok(list, ";"); name; name = strtok(NULL, ";")) {
        u16 wide[64];
        int len = toUtf16(name, wide, 64), t = findTag(name), n = 0, more = 0;
        putInt(&b, len);
        put(&b, wide, len * 2);
        putInt(&b, t != 0);
        int at = b.size;
        putInt(&b, 0);
        putInt(&b, 0);
        for (int i = 0; t && i < tags[t - 1].historyCount; i++) {
            Sample *s = &tags[t - 1].history[i];
            if (s->time < from || s->time > to) continue;
            if (n == numSamples) { more = 1; break; }
            put(&b, &s->time, 8);
            put(&b, &s->value, 8);
            n++;
        }
        memcpy(b.data + at, &more, 4);
        memcpy(b.data + at + 4, &n, 4);
    }
    pthread_mutex_unlock(&lock);
    *size = b.size;
    *buf = b.data;
    return 0;
}

/* ---- security ---- */
int32_t SELogon(void *conn, const u16 *user, const u16 *pwd, void **hSec)
{
    char n[32], p[32];
    if (StudioGetLastError(conn)) return 2;
    toUtf8(user, n, sizeof n);
    toUtf8(pwd, p, sizeof p);
    pthread_mutex_lock(&lock);
    User *found = NULL;
    for (int i = 0; i < userCount; i++)
        if (!strcasecmp(users[i].name, n) && !strcmp(users[i].pwd, p)) found = &users[i];
    pthread_mutex_unlock(&lock);
    if (!found) return 1;
    pthread_mutex_lock(&lock);
    logon = found;
    pthread_mutex_unlock(&lock);
    if (hSec) *hSec = found;
    return 0;
}

/* Checks against the last logon in the process. */
int32_t SECheckSecurityLevel(uint16_t level, int32_t isConf)
{
    if (level == 0) return 1;
    pthread_mutex_lock(&lock);
    int r = logon && (isConf ? level >= logon->cfMin && level <= logon->cfMax : level >= logon->rtMin && level <= logon->rtMax);
    pthread_mutex_unlock(&lock);
    return r;
}

void SELogoff(void *hSec)
{
    pthread_mutex_lock(&lock);
    if (hSec && hSec == (void *)logon) logon = NULL;
    pthread_mutex_unlock(&lock);
}

/* ---- web folder and misc ---- */
int32_t APReadWebFile(const u16 *rel, uint8_t **data)
{
    char name[512], path[1600];
    toUtf8(rel, name, sizeof name);
    if (!data || strstr(name, "..") || !liveConnections) return -1;
    for (char *p = name; *p; p++) if (*p == '\\') *p = '/';
    snprintf(path, sizeof path, "%s/%s", webDir, name);
    FILE *f = fopen(path, "rb");
    if (!f) return -2;
    fseek(f, 0, SEEK_END);
    long n = ftell(f);
    fseek(f, 0, SEEK_SET);
    *data = malloc(n ? n : 1);
    n = (long)fread(*data, 1, n, f);
    fclose(f);
    return (int32_t)n;
}

u16 *APGetAppWebPathEx(void) { pthread_mutex_lock(&lock); load(); pthread_mutex_unlock(&lock); return webPath; }

u16 *UNTranslateEx(uint32_t lang, const u16 *msg, u16 *out, int32_t max)
{
    char m[TEXT];
    toUtf8(msg, m, TEXT);
    const char *r = m;
    for (int i = 0; i < textCount; i++)
        if (texts[i].lang == (int)lang && !strcmp(texts[i].msg, m)) r = texts[i].text;
    toUtf16(r, out, max);
    return dupUtf16(out);
}

/* The Mobile Access licence count: this stand-in grants no licence, ever. */
int32_t UNGetMaxSMAConnections(void) { return 0; }
