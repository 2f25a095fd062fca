/*
 * Stand-in for the WireSock SDK library wgbooster.dll (WireSockSdkNative in the client), which cannot be had here.
 * It opens no tunnel: a handle keeps the log callback, a tunnel is "created" from the WireGuard config file it reads
 * (refused when the file lacks its [Interface] PrivateKey or a [Peer] PublicKey), then started, reported active,
 * stopped, dropped and released. Every config line it read goes to the log callback as "config: <line>".
 * Paths come as UTF-16 (what .NET passes for LPWStr on every platform), read as 16-bit units, not wchar_t.
 */
#include <stdbool.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#ifdef _WIN32
#define EXPORT __declspec(dllexport)
#define CALL __stdcall
#else
#define EXPORT __attribute__((visibility("default")))
#define CALL
#endif

typedef void (CALL *log_printer)(const char *message);

typedef struct {
    log_printer log;
    bool created;
    bool active;
} wgbp_handle;

static void say(wgbp_handle *h, const char *prefix, const char *text)
{
    char line[1200];
    if (h->log == NULL) return;
    snprintf(line, sizeof line, "%s%s", prefix, text);
    h->log(line);
}

static char *utf16_to_utf8(const uint16_t *s)
{
    size_t n = 0, o = 0;
    while (s[n]) n++;
    char *out = malloc(n * 3 + 1);
    for (size_t i = 0; i < n; i++) {
        uint32_t c = s[i];
        if (c >= 0xD800 && c < 0xDC00 && s[i + 1] >= 0xDC00 && s[i + 1] < 0xE000)
            c = 0x10000 + ((c - 0xD800) << 10) + (s[++i] - 0xDC00);
        if (c < 0x80) out[o++] = (char)c;
        else if (c < 0x800) { out[o++] = 0xC0 | (c >> 6); out[o++] = 0x80 | (c & 0x3F); }
        else if (c < 0x10000) { out[o++] = 0xE0 | (c >> 12); out[o++] = 0x80 | ((c >> 6) & 0x3F); out[o++] = 0x80 | (c & 0x3F); }
        else { out[o++] = 0xF0 | (c >> 18); out[o++] = 0x80 | ((c >> 12) & 0x3F); out[o++] = 0x80 | ((c >> 6) & 0x3F); out[o++] = 0x80 | (c & 0x3F); }
    }
    out[o] = 0;
    return out;
}

/* true when the line is "key = value" with a non-empty value */
static bool has_value(const char *line, const char *key)
{
    size_t k = strlen(key);
    if (strncmp(line, key, k) != 0) return false;
    line += k;
    while (*line == ' ') line++;
    if (*line++ != '=') return false;
    while (*line == ' ') line++;
    return *line != 0;
}

EXPORT void *CALL wgbp_get_handle(log_printer log, int log_level, bool enable_trace)
{
    (void)log_level; (void)enable_trace;
    wgbp_handle *h = calloc(1, sizeof *h);
    h->log = log;
    say(h, "", "wgbooster stand-in: handle created");
    return h;
}

EXPORT bool CALL wgbp_create_tunnel_from_file_w(wgbp_handle *h, const uint16_t *file_name)
{
    char *path = utf16_to_utf8(file_name);
    FILE *f = fopen(path, "r");
    free(path);
    if (f == NULL) {
        say(h, "", "config file could not be opened");
        return false;
    }
    char line[1024];
    enum { NONE, INTERFACE, PEER } section = NONE;
    bool key = false, peer = false;
    while (fgets(line, sizeof line, f)) {
        line[strcspn(line, "\r\n")] = 0;
        say(h, "config: ", line);
        if (strcmp(line, "[Interface]") == 0) section = INTERFACE;
        else if (strcmp(line, "[Peer]") == 0) section = PEER;
        else if (section == INTERFACE && has_value(line, "PrivateKey")) key = true;
        else if (section == PEER && has_value(line, "PublicKey")) peer = true;
    }
    fclose(f);
    h->created = key && peer;
    say(h, "", h->created ? "tunnel created" : "config lacks the interface key or the peer");
    return h->created;
}

EXPORT bool CALL wgbp_start_tunnel(wgbp_handle *h)
{
    h->active = h->created;
    say(h, "", h->active ? "tunnel started" : "no tunnel to start");
    return h->active;
}

EXPORT bool CALL wgbp_get_tunnel_active(wgbp_handle *h) { return h->active; }

EXPORT bool CALL wgbp_stop_tunnel(wgbp_handle *h)
{
    h->active = false;
    say(h, "", "tunnel stopped");
    return true;
}

EXPORT bool CALL wgbp_drop_tunnel(wgbp_handle *h, bool keep_network_lock)
{
    (void)keep_network_lock;
    h->active = false;
    h->created = false;
    say(h, "", "tunnel dropped");
    return true;
}

EXPORT bool CALL wgbp_release_handle(wgbp_handle *h)
{
    say(h, "", "handle released");
    free(h);
    return true;
}

EXPORT bool CALL wg_is_network_lock_active(void) { return false; }

EXPORT void CALL wg_reset_network_lock(void) {}
