/* Stand-in for NVIDIA Omniverse's native client library omniclient (the functions 022's P/Invoke binding calls):
 * no Nucleus server; omniverse://host/path URLs are served from a local folder: the path under the folder named
 * by the environment variable OMNICLIENT_STANDIN_ROOT (unset: the path itself, from the file system's root).
 * Plain paths and file: URLs are local files. Every request completes at once: its callback runs before the call returns;
 * connecting to a server succeeds. */
#define _GNU_SOURCE
#include <dirent.h>
#include <errno.h>
#include <limits.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>
#include <unistd.h>

enum { Ok = 0, Error = 3, ErrorNotFound = 7, ErrorAlreadyExists = 9, FolderNotEmpty = 14 };
enum { ReadableFile = 1, WriteableFile = 2, CanHaveChildren = 4, DoesNotHaveChildren = 8 };
enum { AccessFull = 7 };
enum { CopyErrorIfExists = 0, CopyOverwrite = 1 };

typedef struct {
    const char *relativePath;
    uint32_t access;
    uint32_t flags;
    uint64_t size;
    uint64_t modifiedTimeNs;
    uint64_t createdTimeNs;
    const char *modifiedBy;
    const char *createdBy;
    const char *version;
    const char *hash;
    const char *comment;
    uint64_t deletedTimeNs;
    const char *deletedBy;
    const char *lockedBy;
} ListEntry;

typedef void (*ResultCallback)(void *userData, int result);
typedef void (*ListCallback)(void *userData, int result, uint32_t numEntries, ListEntry *entries);
typedef void (*StatCallback)(void *userData, int result, ListEntry *entry);
typedef void (*MoveCallback)(void *userData, int result, int copied);

static uint64_t nextRequest = 1;
static uint32_t nextCallbackHandle = 1;
static const char *owner = "local";

static void toLocalPath(const char *url, char *out) {
    const char *scheme = strstr(url, "://");
    if (scheme == NULL) {
        snprintf(out, PATH_MAX, "%s", strncmp(url, "file:", 5) == 0 ? url + 5 : url);
        return;
    }
    if (strncmp(url, "file://", 7) == 0) {
        snprintf(out, PATH_MAX, "%s", url + 7);
        return;
    }
    const char *path = strchr(scheme + 3, '/');
    const char *root = getenv("OMNICLIENT_STANDIN_ROOT");
    snprintf(out, PATH_MAX, "%s%s", root != NULL ? root : "", path != NULL ? path : "/");
}

static void fillEntry(ListEntry *entry, const char *name, const struct stat *st) {
    memset(entry, 0, sizeof(*entry));
    entry->relativePath = name;
    entry->access = AccessFull;
    entry->flags = S_ISDIR(st->st_mode) ? CanHaveChildren : (ReadableFile | WriteableFile | DoesNotHaveChildren);
    entry->size = S_ISDIR(st->st_mode) ? 0 : (uint64_t)st->st_size;
    entry->modifiedTimeNs = (uint64_t)st->st_mtim.tv_sec * 1000000000ull + (uint64_t)st->st_mtim.tv_nsec;
    entry->createdTimeNs = entry->modifiedTimeNs;
    entry->modifiedBy = owner;
    entry->createdBy = owner;
}

void omniClientSetLogCallback(void *callback) { (void)callback; }
void omniClientSetLogLevel(int level) { (void)level; }
uint8_t omniClientInitialize(uint64_t version) { (void)version; return 1; }
void omniClientShutdown(void) { }
const char *omniClientGetVersionString(void) { return "omniclient stand-in (local folder)"; }
void omniClientSetProductInfo(const char *name, const char *version, const char *extra) { (void)name; (void)version; (void)extra; }
/* Connecting to a server (Reconnect) reaches the local folder at once: each registered connection-status callback hears
 * Connecting, then Connected, for the URL. */
enum { StatusConnecting = 0, StatusConnected = 1 };
typedef void (*ConnectionStatusCallback)(void *userData, const char *url, int status);
static struct { uint32_t handle; void *userData; ConnectionStatusCallback callback; } statusCallbacks[16];

uint32_t omniClientRegisterConnectionStatusCallback(void *userData, void *callback) {
    for (int i = 0; i < 16; i++)
        if (statusCallbacks[i].callback == NULL) {
            statusCallbacks[i].handle = nextCallbackHandle;
            statusCallbacks[i].userData = userData;
            statusCallbacks[i].callback = (ConnectionStatusCallback)callback;
            break;
        }
    return nextCallbackHandle++;
}
uint32_t omniClientRegisterFileStatusCallback(void *userData, void *callback) { (void)userData; (void)callback; return nextCallbackHandle++; }
uint32_t omniClientRegisterAuthCallback(void *userData, void *callback) { (void)userData; (void)callback; return nextCallbackHandle++; }
void omniClientSetAuthenticationMessageBoxCallback(void *userData, void *callback) { (void)userData; (void)callback; }
void omniClientUnregisterCallback(uint32_t handle) {
    for (int i = 0; i < 16; i++)
        if (statusCallbacks[i].handle == handle) statusCallbacks[i].callback = NULL;
}
void omniClientStop(uint64_t requestId) { (void)requestId; }
void omniClientWait(uint64_t requestId) { (void)requestId; }
uint8_t omniClientWaitFor(uint64_t requestId, uint64_t milliseconds) { (void)requestId; (void)milliseconds; return 1; }
void omniClientSignOut(const char *url) { (void)url; }
void omniClientReconnect(const char *url) {
    for (int status = StatusConnecting; status <= StatusConnected; status++)
        for (int i = 0; i < 16; i++)
            if (statusCallbacks[i].callback != NULL) statusCallbacks[i].callback(statusCallbacks[i].userData, url, status);
}

uint64_t omniClientList(const char *url, void *userData, ListCallback callback) {
    char path[PATH_MAX];
    toLocalPath(url, path);
    DIR *dir = opendir(path);
    if (dir == NULL) {
        callback(userData, ErrorNotFound, 0, NULL);
        return nextRequest++;
    }
    uint32_t count = 0, capacity = 16;
    ListEntry *entries = malloc(capacity * sizeof(ListEntry));
    char **names = malloc(capacity * sizeof(char *));
    struct dirent *item;
    while ((item = readdir(dir)) != NULL) {
        if (strcmp(item->d_name, ".") == 0 || strcmp(item->d_name, "..") == 0) continue;
        char full[PATH_MAX * 2];
        snprintf(full, sizeof(full), "%s/%s", path, item->d_name);
        struct stat st;
        if (stat(full, &st) != 0) continue;
        if (count == capacity) {
            capacity *= 2;
            entries = realloc(entries, capacity * sizeof(ListEntry));
            names = realloc(names, capacity * sizeof(char *));
        }
        names[count] = strdup(item->d_name);
        fillEntry(&entries[count], names[count], &st);
        count++;
    }
    closedir(dir);
    callback(userData, Ok, count, entries);
    for (uint32_t i = 0; i < count; i++) free(names[i]);
    free(names);
    free(entries);
    return nextRequest++;
}

uint64_t omniClientStat(const char *url, void *userData, StatCallback callback) {
    char path[PATH_MAX];
    toLocalPath(url, path);
    struct stat st;
    if (stat(path, &st) != 0) {
        callback(userData, ErrorNotFound, NULL);
        return nextRequest++;
    }
    const char *name = strrchr(path, '/');
    ListEntry entry;
    fillEntry(&entry, name != NULL ? name + 1 : path, &st);
    callback(userData, Ok, &entry);
    return nextRequest++;
}

uint64_t omniClientCreateFolder(const char *url, void *userData, ResultCallback callback) {
    char path[PATH_MAX];
    toLocalPath(url, path);
    int result = mkdir(path, 0755) == 0 ? Ok : (errno == EEXIST ? ErrorAlreadyExists : (errno == ENOENT ? ErrorNotFound : Error));
    callback(userData, result);
    return nextRequest++;
}

uint64_t omniClientDelete(const char *url, void *userData, ResultCallback callback) {
    char path[PATH_MAX];
    toLocalPath(url, path);
    int result = remove(path) == 0 ? Ok : (errno == ENOENT ? ErrorNotFound : (errno == ENOTEMPTY ? FolderNotEmpty : Error));
    callback(userData, result);
    return nextRequest++;
}

static int copyFile(const char *source, const char *destination, int behavior) {
    struct stat st;
    if (stat(source, &st) != 0 || S_ISDIR(st.st_mode)) return ErrorNotFound;
    if (behavior == CopyErrorIfExists && access(destination, F_OK) == 0) return ErrorAlreadyExists;
    FILE *in = fopen(source, "rb");
    if (in == NULL) return ErrorNotFound;
    FILE *out = fopen(destination, "wb");
    if (out == NULL) {
        fclose(in);
        return Error;
    }
    char buffer[65536];
    size_t read;
    while ((read = fread(buffer, 1, sizeof(buffer), in)) > 0) fwrite(buffer, 1, read, out);
    fclose(in);
    fclose(out);
    return Ok;
}

uint64_t omniClientCopy(const char *srcUrl, const char *dstUrl, void *userData, ResultCallback callback, int behavior, const char *message) {
    (void)message;
    char source[PATH_MAX], destination[PATH_MAX];
    toLocalPath(srcUrl, source);
    toLocalPath(dstUrl, destination);
    callback(userData, copyFile(source, destination, behavior));
    return nextRequest++;
}

uint64_t omniClientMove(const char *srcUrl, const char *dstUrl, void *userData, MoveCallback callback, int behavior, const char *message) {
    (void)message;
    char source[PATH_MAX], destination[PATH_MAX];
    toLocalPath(srcUrl, source);
    toLocalPath(dstUrl, destination);
    if (behavior == CopyErrorIfExists && access(destination, F_OK) == 0) {
        callback(userData, ErrorAlreadyExists, 0);
    } else {
        callback(userData, rename(source, destination) == 0 ? Ok : (errno == ENOENT ? ErrorNotFound : Error), 0);
    }
    return nextRequest++;
}
