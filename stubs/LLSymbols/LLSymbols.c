/* Stand-in for LLSymbols64.dll, the PLC runtime's symbol table library (the PLC host's): the global symbols a
 * PLC on this machine holds, from plcsymbols.txt in the real-time subsystem stand-in's state folder
 * (RTX64_STANDIN_DIR, default <temp>/rtx64-standin), one symbol a line: NAME TYPE VALUE (TYPE one of BOOL,
 * SINT, USINT, BYTE, INT, UINT, WORD, DINT, UDINT, DWORD, LINT, ULINT, LWORD, REAL, LREAL). Opening a
 * workspace loads the names and types; each value read reads the file again, so a changed value is seen.
 * Strings are UTF-16, as the callers' CharSet.Unicode declares them; values are returned as VARIANTs. */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

enum { symResOk = 0, symResNotInited = 1, symResSymbolTableLoadError = 3, symResInvalidHandle = 4, symResSymbolNotFound = 6,
       symResInvalidBuffer = 10, symResBufferOverflow = 30 };

typedef struct { char name[128]; char type[16]; } Tag;
typedef struct { int count; Tag *tags; Tag **list; } Workspace;
typedef struct { uint16_t vt, r1, r2, r3; union { int8_t c; uint8_t b; int16_t s; uint16_t us; int32_t l; uint32_t ul; int64_t ll; uint64_t ull; float f; double d; } v; void *pad; } VARIANT;

static int inited;

static FILE *open_symbols(void)
{
    char path[1024];
    const char *dir = getenv("RTX64_STANDIN_DIR");
    if (dir && *dir)
        snprintf(path, sizeof path, "%s/plcsymbols.txt", dir);
    else
        snprintf(path, sizeof path, "%s/rtx64-standin/plcsymbols.txt", getenv("TMPDIR") ? getenv("TMPDIR") : "/tmp");
    return fopen(path, "r");
}

static int put_text(const char *text, uint16_t *buf, uint16_t *size)
{
    size_t n = strlen(text), i;
    if (!buf || !size) return symResInvalidBuffer;
    if (n + 1 > *size) { *size = (uint16_t)(n + 1); return symResBufferOverflow; }
    for (i = 0; i <= n; i++) buf[i] = (unsigned char)text[i];
    *size = (uint16_t)n;
    return symResOk;
}

int LLSym_Init(void) { inited = 1; return symResOk; }
int LLSym_Shutdown(void) { inited = 0; return symResOk; }

int LLSym_OpenWorkspace(uint8_t area, void *address, Workspace **out)
{
    char name[128], type[16], line[512];
    Workspace *w;
    FILE *f;
    if (!inited) return symResNotInited;
    if (!(f = open_symbols())) return symResSymbolTableLoadError;
    w = calloc(1, sizeof *w);
    while (fgets(line, sizeof line, f))
    {
        if (sscanf(line, "%127s %15s", name, type) != 2) continue;
        w->tags = realloc(w->tags, (w->count + 1) * sizeof(Tag));
        strcpy(w->tags[w->count].name, name);
        strcpy(w->tags[w->count].type, type);
        w->count++;
    }
    fclose(f);
    *out = w;
    return symResOk;
}

int LLSym_CloseWorkspace(Workspace *w)
{
    if (!w) return symResInvalidHandle;
    free(w->list);
    free(w->tags);
    free(w);
    return symResOk;
}

int LLSym_GetGlobalTags(Workspace *w, Tag ***out_list, uint32_t *out_count)
{
    int i;
    if (!w) return symResInvalidHandle;
    free(w->list);
    w->list = malloc((w->count + 1) * sizeof(Tag *));
    for (i = 0; i < w->count; i++) w->list[i] = &w->tags[i];
    *out_list = w->list;
    *out_count = (uint32_t)w->count;
    return symResOk;
}

int LLSym_CloseTag(Tag *tag) { return tag ? symResOk : symResInvalidHandle; }
int LLSym_GetTagName(Tag *tag, uint16_t *buf, uint16_t *size) { return tag ? put_text(tag->name, buf, size) : symResInvalidHandle; }
int LLSym_GetTagDataType(Tag *tag, uint16_t *buf, uint16_t *size) { return tag ? put_text(tag->type, buf, size) : symResInvalidHandle; }

int LLSym_GetTagValue_VARIANT(Tag *tag, VARIANT *out)
{
    char name[128], type[16], value[128], line[512];
    const char *t;
    int found = 0;
    FILE *f;
    if (!tag) return symResInvalidHandle;
    if (!(f = open_symbols())) return symResSymbolTableLoadError;
    while (!found && fgets(line, sizeof line, f))
        found = sscanf(line, "%127s %15s %127s", name, type, value) == 3 && strcmp(name, tag->name) == 0;
    fclose(f);
    if (!found) return symResSymbolNotFound;
    memset(out, 0, sizeof *out);
    t = tag->type;
    if (!strcmp(t, "BOOL")) { out->vt = 11; out->v.s = strtol(value, 0, 0) || !strcmp(value, "TRUE") ? -1 : 0; }
    else if (!strcmp(t, "SINT")) { out->vt = 16; out->v.c = (int8_t)strtol(value, 0, 0); }
    else if (!strcmp(t, "USINT") || !strcmp(t, "BYTE")) { out->vt = 17; out->v.b = (uint8_t)strtoul(value, 0, 0); }
    else if (!strcmp(t, "INT")) { out->vt = 2; out->v.s = (int16_t)strtol(value, 0, 0); }
    else if (!strcmp(t, "UINT") || !strcmp(t, "WORD")) { out->vt = 18; out->v.us = (uint16_t)strtoul(value, 0, 0); }
    else if (!strcmp(t, "DINT")) { out->vt = 3; out->v.l = (int32_t)strtol(value, 0, 0); }
    else if (!strcmp(t, "UDINT") || !strcmp(t, "DWORD")) { out->vt = 19; out->v.ul = (uint32_t)strtoul(value, 0, 0); }
    else if (!strcmp(t, "LINT")) { out->vt = 20; out->v.ll = strtoll(value, 0, 0); }
    else if (!strcmp(t, "ULINT") || !strcmp(t, "LWORD")) { out->vt = 21; out->v.ull = strtoull(value, 0, 0); }
    else if (!strcmp(t, "REAL")) { out->vt = 4; out->v.f = strtof(value, 0); }
    else if (!strcmp(t, "LREAL")) { out->vt = 5; out->v.d = strtod(value, 0); }
    else return symResSymbolNotFound;
    return symResOk;
}
