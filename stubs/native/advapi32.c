/* Stand-in for the Windows service control manager functions of advapi32.dll that 003
   (Advapi32.cs) declares. The services it is told about are kept in a text file, one a line:
   name, binary path, start type, dependencies (joined by '/'), state (1 stopped, 4 running),
   display name, separated by tabs. The file is $WIN32STUB_SERVICES, or services.txt beside this
   library. Built with kernel32.c into libwin32stub.so; VcLicenseServerAccess.dll.config maps
   Advapi32.dll to it. No service program is run: starting and stopping only change the state. */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <libgen.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

char *utf8_from_utf16(const uint16_t *s);

enum { MaxServices = 64, MaxHandles = 64, Stopped = 1, Running = 4, ControlStop = 1 };

typedef struct { char *name, *path, *startType, *dependencies, *state, *displayName; } Service;
typedef struct { int dwServiceType, dwCurrentState, dwControlsAccepted, dwWin32ExitCode,
                 dwServiceSpecificExitCode, dwCheckPoint, dwWaitHint; } ServiceStatus;

static Service services[MaxServices];
static int serviceCount;
/* An open handle is its index + 1; the name is "" for the manager itself, NULL when free. */
static char *handles[MaxHandles];

static const char *services_file(void)
{
    static char path[4096];
    const char *set = getenv("WIN32STUB_SERVICES");
    if (set && *set) return set;
    Dl_info info;
    dladdr((void *)services_file, &info);
    char *library = strdup(info.dli_fname);
    snprintf(path, sizeof path, "%s/services.txt", dirname(library));
    free(library);
    return path;
}

static void load(void)
{
    for (int i = 0; i < serviceCount; i++) free(services[i].name);
    serviceCount = 0;
    FILE *f = fopen(services_file(), "r");
    if (!f) return;
    char *line = NULL;
    size_t size = 0;
    while (serviceCount < MaxServices && getline(&line, &size, f) > 0) {
        line[strcspn(line, "\n")] = 0;
        char *copy = strdup(line), **field = &services[serviceCount].name;
        for (int i = 0; i < 6; i++) field[i] = strsep(&copy, "\t") ?: "";
        serviceCount++;
    }
    free(line);
    fclose(f);
}

static void save(void)
{
    FILE *f = fopen(services_file(), "w");
    for (int i = 0; f && i < serviceCount; i++) {
        Service *s = &services[i];
        fprintf(f, "%s\t%s\t%s\t%s\t%s\t%s\n", s->name, s->path, s->startType, s->dependencies, s->state, s->displayName);
    }
    if (f) fclose(f);
}

static Service *find(const char *name)
{
    for (int i = 0; i < serviceCount; i++)
        if (strcasecmp(services[i].name, name) == 0) return &services[i];
    return NULL;
}

static intptr_t open_handle(const char *name)
{
    for (int i = 0; i < MaxHandles; i++)
        if (!handles[i]) { handles[i] = strdup(name); return i + 1; }
    return 0;
}

/* The service a handle was opened on, read afresh from the file. */
static Service *service_of(intptr_t handle)
{
    if (handle < 1 || handle > MaxHandles || !handles[handle - 1] || !*handles[handle - 1]) return NULL;
    load();
    return find(handles[handle - 1]);
}

intptr_t OpenSCManagerW(const uint16_t *machineName, const uint16_t *databaseName, int desiredAccess)
{
    return machineName ? 0 : open_handle("");
}

intptr_t CreateServiceW(intptr_t manager, const uint16_t *serviceName, const uint16_t *displayName, int desiredAccess,
    int serviceType, int startType, int errorControl, const uint16_t *binaryPathName, const uint16_t *loadOrderGroup,
    void *tagId, const uint16_t *dependencies, const uint16_t *serviceStartName, const uint16_t *password)
{
    char *name = utf8_from_utf16(serviceName);
    load();
    if (manager < 1 || manager > MaxHandles || !handles[manager - 1] || !name || find(name) || serviceCount == MaxServices) {
        free(name);
        return 0;
    }
    /* The dependencies are a list of strings, each ended by a zero, the list by another zero. */
    char joined[4096] = "";
    for (const uint16_t *d = dependencies; d && *d; d += 1) {
        char *one = utf8_from_utf16(d);
        snprintf(joined + strlen(joined), sizeof joined - strlen(joined), "%s%s", *joined ? "/" : "", one);
        free(one);
        while (*d) d++;
    }
    char startText[16];
    snprintf(startText, sizeof startText, "%d", startType);
    char *display = utf8_from_utf16(displayName);
    services[serviceCount++] = (Service){ name, utf8_from_utf16(binaryPathName), strdup(startText), strdup(joined),
        "1", display ? display : "" };
    save();
    return open_handle(name);
}

intptr_t OpenServiceW(intptr_t manager, const uint16_t *serviceName, int desiredAccess)
{
    char *name = utf8_from_utf16(serviceName);
    load();
    intptr_t handle = manager >= 1 && manager <= MaxHandles && handles[manager - 1] && name && find(name) ? open_handle(name) : 0;
    free(name);
    return handle;
}

/* Starts the service after the services it depends on, as the manager does; fails if one is missing. */
int StartServiceW(intptr_t service, int argCount, const uint16_t **args)
{
    Service *s = service_of(service);
    if (!s || atoi(s->state) == Running) return 0;
    char *list = strdup(s->dependencies), *rest = list, *dependency;
    while ((dependency = strsep(&rest, "/")) && *dependency) {
        Service *d = find(dependency);
        if (!d) { free(list); return 0; }
        d->state = "4";
    }
    free(list);
    s->state = "4";
    save();
    return 1;
}

/* Only the stop control is known; it is refused while a service that depends on this one runs. */
int ControlService(intptr_t service, int control, ServiceStatus *status)
{
    Service *s = service_of(service);
    if (!s || control != ControlStop || atoi(s->state) != Running) return 0;
    for (int i = 0; i < serviceCount; i++) {
        char pattern[512], deps[4096];
        snprintf(pattern, sizeof pattern, "/%s/", s->name);
        snprintf(deps, sizeof deps, "/%s/", services[i].dependencies);
        if (atoi(services[i].state) == Running && strcasestr(deps, pattern)) return 0;
    }
    s->state = "1";
    save();
    *status = (ServiceStatus){ .dwServiceType = 16, .dwCurrentState = Stopped };
    return 1;
}

int DeleteService(intptr_t service)
{
    Service *s = service_of(service);
    if (!s) return 0;
    *s = services[--serviceCount];
    save();
    return 1;
}

int CloseServiceHandle(intptr_t handle)
{
    if (handle < 1 || handle > MaxHandles || !handles[handle - 1]) return 0;
    free(handles[handle - 1]);
    handles[handle - 1] = NULL;
    return 1;
}
