/*
 * Stand-in for the seven kernel32 event functions that Core/DeviceIndependent/Win32API.cs
 * imports (CreateEvent, SetEvent, ResetEvent, PulseEvent, WaitForSingleObject, CloseHandle,
 * GetLastError), and for GetDiskFreeSpaceEx that WindowsOSTools imports, for Mono on Linux
 * where no kernel32 exists. Events are built on pthreads: manual- and auto-reset, timeouts in
 * milliseconds with INFINITE (0xFFFFFFFF). Disk space comes from statvfs.
 * The build turns this file into libkernel32.so beside each assembly that uses the library;
 * POSLib32.dll.config sends the "Kernel32.dll" import of GetDiskFreeSpaceEx to it.
 */
#include <pthread.h>
#include <stdlib.h>
#include <errno.h>
#include <time.h>
#include <sys/statvfs.h>

#define WAIT_OBJECT_0 0
#define WAIT_TIMEOUT 258
#define WAIT_FAILED 0xFFFFFFFFu
#define INFINITE 0xFFFFFFFFu
#define ERROR_PATH_NOT_FOUND 3
#define ERROR_ACCESS_DENIED 5
#define ERROR_INVALID_HANDLE 6
#define ERROR_NOT_ENOUGH_MEMORY 8

typedef struct event {
    pthread_mutex_t mutex;
    pthread_cond_t cond;
    int manual_reset;
    int signalled;
    unsigned long pulses; /* counts PulseEvent calls, so waiters present at a pulse wake */
} event_t;

static __thread int last_error = 0;

static int fail(int error)
{
    last_error = error;
    return 0;
}

void *CreateEvent(void *attributes, int manual_reset, int initial_state, const char *name)
{
    event_t *e = calloc(1, sizeof(event_t));
    pthread_condattr_t attr;
    (void)attributes;
    (void)name;
    if (e == NULL) {
        fail(ERROR_NOT_ENOUGH_MEMORY);
        return NULL;
    }
    pthread_mutex_init(&e->mutex, NULL);
    pthread_condattr_init(&attr);
    pthread_condattr_setclock(&attr, CLOCK_MONOTONIC);
    pthread_cond_init(&e->cond, &attr);
    pthread_condattr_destroy(&attr);
    e->manual_reset = manual_reset != 0;
    e->signalled = initial_state != 0;
    return e;
}

int SetEvent(event_t *e)
{
    if (e == NULL)
        return fail(ERROR_INVALID_HANDLE);
    pthread_mutex_lock(&e->mutex);
    e->signalled = 1;
    if (e->manual_reset)
        pthread_cond_broadcast(&e->cond);
    else
        pthread_cond_signal(&e->cond);
    pthread_mutex_unlock(&e->mutex);
    return 1;
}

int ResetEvent(event_t *e)
{
    if (e == NULL)
        return fail(ERROR_INVALID_HANDLE);
    pthread_mutex_lock(&e->mutex);
    e->signalled = 0;
    pthread_mutex_unlock(&e->mutex);
    return 1;
}

/* Releases the threads waiting now (all for a manual-reset event, one for an auto-reset
 * event), then leaves the event unsignalled. */
int PulseEvent(event_t *e)
{
    if (e == NULL)
        return fail(ERROR_INVALID_HANDLE);
    pthread_mutex_lock(&e->mutex);
    e->pulses++;
    e->signalled = 0;
    if (e->manual_reset)
        pthread_cond_broadcast(&e->cond);
    else
        pthread_cond_signal(&e->cond);
    pthread_mutex_unlock(&e->mutex);
    return 1;
}

unsigned int WaitForSingleObject(event_t *e, unsigned int milliseconds)
{
    struct timespec deadline;
    unsigned long pulses;
    unsigned int result = WAIT_OBJECT_0;
    if (e == NULL) {
        last_error = ERROR_INVALID_HANDLE;
        return WAIT_FAILED;
    }
    if (milliseconds != INFINITE) {
        clock_gettime(CLOCK_MONOTONIC, &deadline);
        deadline.tv_sec += milliseconds / 1000;
        deadline.tv_nsec += (long)(milliseconds % 1000) * 1000000L;
        if (deadline.tv_nsec >= 1000000000L) {
            deadline.tv_sec++;
            deadline.tv_nsec -= 1000000000L;
        }
    }
    pthread_mutex_lock(&e->mutex);
    pulses = e->pulses;
    while (!e->signalled && e->pulses == pulses) {
        if (milliseconds == INFINITE) {
            pthread_cond_wait(&e->cond, &e->mutex);
        } else if (pthread_cond_timedwait(&e->cond, &e->mutex, &deadline) == ETIMEDOUT) {
            if (!e->signalled && e->pulses == pulses)
                result = WAIT_TIMEOUT;
            break;
        }
    }
    if (result == WAIT_OBJECT_0 && e->signalled && !e->manual_reset)
        e->signalled = 0;
    pthread_mutex_unlock(&e->mutex);
    return result;
}

int CloseHandle(event_t *e)
{
    if (e == NULL)
        return fail(ERROR_INVALID_HANDLE);
    pthread_cond_destroy(&e->cond);
    pthread_mutex_destroy(&e->mutex);
    free(e);
    return 1;
}

/* The bytes free to the caller, the total bytes and the total free bytes of the file system
 * that holds the directory (the current directory when it is NULL). The directory comes as
 * UTF-8, the encoding Mono gives CharSet.Auto strings on Linux. */
int GetDiskFreeSpaceEx(const char *directory, unsigned long long *free_to_caller,
                       unsigned long long *total, unsigned long long *total_free)
{
    struct statvfs fs;
    if (statvfs(directory == NULL ? "." : directory, &fs) != 0)
        return fail(errno == EACCES ? ERROR_ACCESS_DENIED : ERROR_PATH_NOT_FOUND);
    if (free_to_caller != NULL)
        *free_to_caller = (unsigned long long)fs.f_bavail * fs.f_frsize;
    if (total != NULL)
        *total = (unsigned long long)fs.f_blocks * fs.f_frsize;
    if (total_free != NULL)
        *total_free = (unsigned long long)fs.f_bfree * fs.f_frsize;
    return 1;
}

int GetLastError(void)
{
    return last_error;
}
