/*
 * Stand-in for the Windows print spooler (winspool.drv), built on non-Windows only as
 * libwinspool.drv.so beside SelbeRix.Common.dll, where Mono finds it for [DllImport("winspool.drv")].
 * It answers the calls that SelbeRix.Common.Printer.Static makes from the CUPS server: a queue is
 * a printer, its device URI the port, its make and model the driver, its PPD the driver's file.
 * Structures are laid out one pointer-size slot per field, their UTF-16 strings after them.
 * Change notifications report the printer's status and the jobs' document names, whatever the
 * options ask; WaitForSingleObject (kernel32.dll, mapped here by SelbeRix.Common.dll.config) waits
 * on one by polling the queue.
 */
#include <cups/cups.h>
#include <cups/ppd.h>
#include <errno.h>
#include <iconv.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>
#include <time.h>
#include <unistd.h>

#define P sizeof(void *)
typedef uint16_t WCHAR;
typedef uint32_t DWORD;
typedef struct { char name[256]; int refs; } printer_t;
typedef struct { int id, state; char title[128]; } job_t;
typedef struct { int status, njobs; job_t *jobs; } snapshot_t;
typedef struct { printer_t *printer; snapshot_t seen; } change_t;
typedef struct {
    uint16_t Type, Field;
    DWORD Reserved, Id;
    union { DWORD adwData[2]; struct { DWORD cbBuf; void *pBuf; } Data; } NotifyData;
} notify_data_t;
typedef struct { DWORD Version, Flags, Count; notify_data_t aData[]; } notify_info_t;
typedef struct { char *buf; size_t cb, used; } out_t;

static size_t conv(const char *to, const char *from, const void *in, size_t len, void *out, size_t max)
{
    iconv_t cd = iconv_open(to, from);
    char *i = (char *)in, *o = out;
    size_t left = max;
    iconv(cd, &i, &len, &o, &left);
    iconv_close(cd);
    return max - left;
}

static void to8(const WCHAR *w, char *s, size_t max)
{
    size_t n = 0;
    while (w[n]) n++;
    s[conv("UTF-8", "UTF-16LE", w, n * 2, s, max - 1)] = 0;
}

static WCHAR *wdup(const char *s)
{
    WCHAR *w = calloc(strlen(s) + 1, sizeof(WCHAR));
    conv("UTF-16LE", "UTF-8", s, strlen(s), w, strlen(s) * sizeof(WCHAR));
    return w;
}

static void put_str(out_t *o, size_t slot, const char *s)
{
    WCHAR w[1024];
    size_t off = o->used, n;
    if (!s) return;
    n = conv("UTF-16LE", "UTF-8", s, strlen(s) + 1, w, sizeof w);
    o->used += n;
    if (o->used <= o->cb) {
        memcpy(o->buf + off, w, n);
        *(char **)(o->buf + slot * P) = o->buf + off;
    }
}

static void put_num(out_t *o, size_t slot, int64_t v, size_t size)
{
    if (slot * P + size <= o->cb) memcpy(o->buf + slot * P, &v, size);
}

static void reserve(out_t *o, size_t slots)
{
    o->used = slots * P;
    if (o->used <= o->cb) memset(o->buf, 0, o->used);
}

static int finish(out_t *o, DWORD *needed)
{
    *needed = o->used;
    if (o->used <= o->cb) return 1;
    errno = 122; /* ERROR_INSUFFICIENT_BUFFER */
    return 0;
}

static const char *opt(cups_dest_t *d, const char *name)
{
    return cupsGetOption(name, d->num_options, d->options);
}

static void ppd_path(char *path, size_t size, const char *queue)
{
    snprintf(path, size, "%s/ppd/%s.ppd", getenv("CUPS_SERVERROOT") ? getenv("CUPS_SERVERROOT") : "/etc/cups", queue);
}

/* PRINTER_ATTRIBUTE_LOCAL, with DEFAULT and SHARED where they apply. */
static int attributes_of(cups_dest_t *d)
{
    cups_dest_t *def = cupsGetNamedDest(CUPS_HTTP_DEFAULT, NULL, NULL);
    const char *shared = opt(d, "printer-is-shared");
    int attributes = 0x40 | (def && !strcmp(def->name, d->name) ? 0x4 : 0) | (shared && !strcmp(shared, "true") ? 0x8 : 0);
    cupsFreeDests(def ? 1 : 0, def);
    return attributes;
}

static int status_of(cups_dest_t *d)
{
    const char *state = opt(d, "printer-state");
    if (!state) return 0;
    return atoi(state) == IPP_PSTATE_STOPPED ? 0x1 : atoi(state) == IPP_PSTATE_PROCESSING ? 0x400 : 0;
}

static int ipp(ipp_op_t op, const char *name, const char *device, const char *ppd)
{
    char uri[HTTP_MAX_URI];
    ipp_t *request = ippNewRequest(op);
    httpAssembleURIf(HTTP_URI_CODING_ALL, uri, sizeof uri, "ipp", NULL, "localhost", ippPort(), "/printers/%s", name);
    ippAddString(request, IPP_TAG_OPERATION, IPP_TAG_URI, "printer-uri", NULL, uri);
    ippAddString(request, IPP_TAG_OPERATION, IPP_TAG_NAME, "requesting-user-name", NULL, cupsUser());
    if (device) {
        ippAddString(request, IPP_TAG_PRINTER, IPP_TAG_URI, "device-uri", NULL, device);
        ippAddInteger(request, IPP_TAG_PRINTER, IPP_TAG_ENUM, "printer-state", IPP_PSTATE_IDLE);
        ippAddBoolean(request, IPP_TAG_PRINTER, "printer-is-accepting-jobs", 1);
    }
    ippDelete(cupsDoFileRequest(CUPS_HTTP_DEFAULT, request, "/admin/", ppd));
    if (cupsLastError() <= IPP_STATUS_OK_EVENTS_COMPLETE) return 1;
    errno = 5; /* ERROR_ACCESS_DENIED */
    return 0;
}

static void snap(const char *name, snapshot_t *s)
{
    cups_dest_t *d = cupsGetNamedDest(CUPS_HTTP_DEFAULT, name, NULL);
    cups_job_t *jobs;
    int i, n = cupsGetJobs2(CUPS_HTTP_DEFAULT, &jobs, name, 0, CUPS_WHICHJOBS_ALL);
    s->status = d ? status_of(d) : 0x1000; /* PRINTER_STATUS_NOT_AVAILABLE */
    s->njobs = n > 0 ? n : 0;
    s->jobs = calloc(s->njobs + 1, sizeof(job_t));
    for (i = 0; i < s->njobs; i++) {
        s->jobs[i].id = jobs[i].id;
        s->jobs[i].state = jobs[i].state;
        snprintf(s->jobs[i].title, sizeof s->jobs[i].title, "%s", jobs[i].title ? jobs[i].title : "");
    }
    cupsFreeJobs(n, jobs);
    cupsFreeDests(d ? 1 : 0, d);
}

static job_t *find(snapshot_t *s, int id)
{
    int i;
    for (i = 0; i < s->njobs; i++)
        if (s->jobs[i].id == id) return &s->jobs[i];
    return NULL;
}

/* Adds a job entry when the job is new, changed or gone from the other snapshot; counts only when info is NULL. */
static int job_changes(snapshot_t *from, snapshot_t *to, int gone, notify_info_t *info, DWORD *change)
{
    int i, n = 0;
    for (i = 0; i < from->njobs; i++) {
        job_t *j = &from->jobs[i], *k = find(to, j->id);
        if ((gone && k) || (!gone && k && k->state == j->state)) continue;
        n++;
        if (!info) continue;
        *change |= gone ? 0x400 : k ? 0x200 : 0x100; /* PRINTER_CHANGE_DELETE_JOB, SET_JOB, ADD_JOB */
        info->aData[info->Count].Type = 1;            /* JOB_NOTIFY_TYPE */
        info->aData[info->Count].Field = 0x0D;        /* JOB_NOTIFY_FIELD_DOCUMENT */
        info->aData[info->Count].Id = j->id;
        info->aData[info->Count].NotifyData.Data.pBuf = wdup(j->title);
        info->aData[info->Count].NotifyData.Data.cbBuf = (strlen(j->title) + 1) * sizeof(WCHAR);
        info->Count++;
    }
    return n;
}

int OpenPrinterW(const WCHAR *name, printer_t **printer, void *defaults)
{
    char utf8[256];
    cups_dest_t *d;
    *printer = NULL;
    if (!name) { errno = 1801; return 0; } /* ERROR_INVALID_PRINTER_NAME */
    to8(name, utf8, sizeof utf8);
    if (!(d = cupsGetNamedDest(CUPS_HTTP_DEFAULT, utf8, NULL))) { errno = 1801; return 0; }
    cupsFreeDests(1, d);
    *printer = calloc(1, sizeof(printer_t));
    snprintf((*printer)->name, sizeof (*printer)->name, "%s", utf8);
    (*printer)->refs = 1;
    return 1;
}

static void release(printer_t *p)
{
    if (__sync_sub_and_fetch(&p->refs, 1) == 0) free(p);
}

int ClosePrinter(printer_t *p)
{
    if (p) release(p);
    return p != NULL;
}

int GetPrinterW(printer_t *p, DWORD level, char *buf, DWORD cb, DWORD *needed)
{
    static const int slots[] = { 0, 4, 21, 0, 3, 5, 1 };
    out_t o = { buf, buf ? cb : 0, 0 };
    cups_dest_t *d;
    char description[1024];
    int jobs;
    cups_job_t *list;
    *needed = 0;
    if (level > 6 || !slots[level]) { errno = 124; return 0; } /* ERROR_INVALID_LEVEL */
    if (!(d = cupsGetNamedDest(CUPS_HTTP_DEFAULT, p->name, NULL))) { errno = 1801; return 0; }
    reserve(&o, slots[level]);
    switch (level) {
    case 1:
        snprintf(description, sizeof description, "%s,%s,%s", d->name, opt(d, "printer-make-and-model") ? opt(d, "printer-make-and-model") : "",
                 opt(d, "printer-location") ? opt(d, "printer-location") : "");
        put_str(&o, 1, description);
        put_str(&o, 2, d->name);
        put_str(&o, 3, opt(d, "printer-info"));
        break;
    case 2:
        put_str(&o, 1, d->name);
        put_str(&o, 3, opt(d, "device-uri"));
        put_str(&o, 4, opt(d, "printer-make-and-model"));
        put_str(&o, 5, opt(d, "printer-info"));
        put_str(&o, 6, opt(d, "printer-location"));
        put_num(&o, 13, attributes_of(d), 4);
        put_num(&o, 18, status_of(d), 4);
        jobs = cupsGetJobs2(CUPS_HTTP_DEFAULT, &list, d->name, 0, CUPS_WHICHJOBS_ACTIVE);
        cupsFreeJobs(jobs, list);
        put_num(&o, 19, jobs > 0 ? jobs : 0, 4);
        break;
    case 4:
        put_str(&o, 0, d->name);
        put_num(&o, 2, attributes_of(d), 4);
        break;
    case 5:
        put_str(&o, 0, d->name);
        put_str(&o, 1, opt(d, "device-uri"));
        put_num(&o, 2, attributes_of(d), 4);
        break;
    case 6:
        put_num(&o, 0, status_of(d), 4);
        break;
    }
    cupsFreeDests(1, d);
    return finish(&o, needed);
}

/*
 * Pause, resume and purge go to the queue. A level-5 structure that names the printer anew renames
 * it: CUPS has no rename, so the new queue gets the old one's device and PPD, and the old one goes.
 */
int SetPrinterW(printer_t *p, DWORD level, char *buf, DWORD command)
{
    static const ipp_op_t ops[] = { 0, IPP_OP_PAUSE_PRINTER, IPP_OP_RESUME_PRINTER, IPP_OP_PURGE_JOBS };
    char name[256], old[256], ppd[1024], device[HTTP_MAX_URI] = "";
    cups_dest_t *d;
    if (command > 3) { errno = 87; return 0; } /* ERROR_INVALID_PARAMETER */
    if (command) return ipp(ops[command], p->name, NULL, NULL);
    if (level != 5 || !buf || !*(WCHAR **)buf) return 1;
    to8(*(WCHAR **)buf, name, sizeof name);
    if (!strcmp(name, p->name)) return 1;
    if (!(d = cupsGetNamedDest(CUPS_HTTP_DEFAULT, p->name, NULL))) { errno = 1801; return 0; }
    snprintf(device, sizeof device, "%s", opt(d, "device-uri") ? opt(d, "device-uri") : "file:///dev/null");
    cupsFreeDests(1, d);
    ppd_path(ppd, sizeof ppd, p->name);
    if (!ipp(IPP_OP_CUPS_ADD_MODIFY_PRINTER, name, device, access(ppd, R_OK) ? NULL : ppd)) return 0;
    snprintf(old, sizeof old, "%s", p->name);
    snprintf(p->name, sizeof p->name, "%s", name);
    return ipp(IPP_OP_CUPS_DELETE_PRINTER, old, NULL, NULL);
}

static const int driver_slots[] = { 0, 1, 6, 10, 11, 9, 20, 0, 30 };

/* Fills the driver entry at slot at for the queue's make and model; its PPD is the driver's file. */
static void driver(out_t *o, size_t at, DWORD level, const char *queue, const char *model)
{
    char ppd[1024];
    struct stat st;
    ppd_file_t *file;
    if (level == 1) { put_str(o, at, model); return; }
    ppd_path(ppd, sizeof ppd, queue);
    put_num(o, at, 3, 4);
    put_str(o, at + 1, model);
    put_str(o, at + 2, "CUPS");
    put_str(o, at + 3, ppd);
    put_str(o, at + 4, ppd);
    if (level < 6) return;
    if (!stat(ppd, &st)) put_num(o, at + 11, ((int64_t)st.st_mtime + 11644473600LL) * 10000000LL, 8); /* FILETIME */
    if ((file = ppdOpenFile(ppd))) {
        put_str(o, at + 16, file->manufacturer);
        ppdClose(file);
    }
    put_str(o, at + 19, "CUPS");
}

int GetPrinterDriverW(printer_t *p, const WCHAR *environment, DWORD level, char *buf, DWORD cb, DWORD *needed)
{
    out_t o = { buf, buf ? cb : 0, 0 };
    cups_dest_t *d;
    *needed = 0;
    if (level > 8 || !driver_slots[level]) { errno = 124; return 0; }
    if (!(d = cupsGetNamedDest(CUPS_HTTP_DEFAULT, p->name, NULL))) { errno = 1801; return 0; }
    reserve(&o, driver_slots[level]);
    driver(&o, 0, level, d->name, opt(d, "printer-make-and-model"));
    cupsFreeDests(1, d);
    return finish(&o, needed);
}

/* Lists the drivers of the queues, one entry for each make and model. */
int EnumPrinterDriversW(const WCHAR *server, const WCHAR *environment, DWORD level, char *buf, DWORD cb, DWORD *needed, DWORD *returned)
{
    out_t o = { buf, buf ? cb : 0, 0 };
    cups_dest_t *dests;
    int i, j, n = cupsGetDests2(CUPS_HTTP_DEFAULT, &dests), count = 0;
    const char *models[n + 1];
    *needed = *returned = 0;
    if (level > 8 || !driver_slots[level]) { errno = 124; cupsFreeDests(n, dests); return 0; }
    for (i = 0; i < n; i++) {
        models[count] = opt(&dests[i], "printer-make-and-model");
        for (j = 0; j < count && models[count] && strcmp(models[j], models[count]); j++);
        if (models[count] && j == count) count++;
    }
    reserve(&o, count * driver_slots[level]);
    for (i = 0, j = 0; i < n && j < count; i++)
        if (opt(&dests[i], "printer-make-and-model") == models[j]) {
            driver(&o, j * driver_slots[level], level, dests[i].name, models[j]);
            j++;
        }
    cupsFreeDests(n, dests);
    if (!finish(&o, needed)) return 0;
    *returned = count;
    return 1;
}

change_t *FindFirstPrinterChangeNotification(printer_t *p, DWORD filter, DWORD options, void *notify_options)
{
    change_t *c = calloc(1, sizeof(change_t));
    __sync_add_and_fetch(&p->refs, 1);
    c->printer = p;
    snap(p->name, &c->seen);
    return c;
}

int FindClosePrinterChangeNotification(change_t *c)
{
    release(c->printer);
    free(c->seen.jobs);
    free(c);
    return 1;
}

/* Counts the entries that a notification of the change from what was seen to now holds. */
static int changes(change_t *c, snapshot_t *now)
{
    return (now->status != c->seen.status) + job_changes(now, &c->seen, 0, NULL, NULL) + job_changes(&c->seen, now, 1, NULL, NULL);
}

DWORD WaitForSingleObject(change_t *c, DWORD milliseconds)
{
    struct timespec start, t;
    snapshot_t now;
    clock_gettime(CLOCK_MONOTONIC, &start);
    for (;;) {
        int differs;
        snap(c->printer->name, &now);
        differs = changes(c, &now);
        free(now.jobs);
        if (differs) return 0; /* WAIT_OBJECT_0 */
        clock_gettime(CLOCK_MONOTONIC, &t);
        if (milliseconds != 0xFFFFFFFF && (t.tv_sec - start.tv_sec) * 1000 + (t.tv_nsec - start.tv_nsec) / 1000000 >= milliseconds)
            return 0x102; /* WAIT_TIMEOUT */
        usleep(100000);
    }
}

int FindNextPrinterChangeNotification(change_t *c, DWORD *change, void *options, notify_info_t **info)
{
    snapshot_t now;
    int n;
    snap(c->printer->name, &now);
    n = changes(c, &now);
    *change = 0;
    *info = calloc(1, sizeof(notify_info_t) + n * sizeof(notify_data_t));
    (*info)->Version = 2;
    if (now.status != c->seen.status) {
        *change |= 0x2; /* PRINTER_CHANGE_SET_PRINTER */
        (*info)->aData[0].Field = 0x12; /* PRINTER_NOTIFY_TYPE, PRINTER_NOTIFY_FIELD_STATUS */
        (*info)->aData[0].NotifyData.adwData[0] = now.status;
        (*info)->Count = 1;
    }
    job_changes(&now, &c->seen, 0, *info, change);
    job_changes(&c->seen, &now, 1, *info, change);
    free(c->seen.jobs);
    c->seen = now;
    return 1;
}

int FreePrinterNotifyInfo(notify_info_t *info)
{
    DWORD i;
    for (i = 0; info && i < info->Count; i++)
        if (info->aData[i].Type == 1) free(info->aData[i].NotifyData.Data.pBuf);
    free(info);
    return 1;
}
