/* Stand-in for the native TodayScreenDataMgr.dll, which can't be had here: the seven
   functions its DllImports name, over a POSIX shared memory object named after the item. */
#include <errno.h>
#include <fcntl.h>
#include <stdio.h>
#include <string.h>
#include <sys/mman.h>
#include <unistd.h>

#define MAX_HTML_CHARACTERS 4096

typedef struct
{
    int height;
    int ticks;
    char html[MAX_HTML_CHARACTERS * 3 + 1]; /* UTF-8: at most 3 bytes a UTF-16 unit */
} TodayData;

int TodayScreenDataMgr_Open(const char *mapName, void **phMap, void **ppMapBase)
{
    char name[300];
    snprintf(name, sizeof name, "/%s", mapName);
    int fd = shm_open(name, O_RDWR | O_CREAT, 0666);
    if (fd < 0)
        return 0;
    void *base = MAP_FAILED;
    if (ftruncate(fd, sizeof(TodayData)) == 0)
        base = mmap(NULL, sizeof(TodayData), PROT_READ | PROT_WRITE, MAP_SHARED, fd, 0);
    int error = errno;
    close(fd);
    errno = error;
    if (base == MAP_FAILED)
        return 0;
    *phMap = *ppMapBase = base;
    return 1;
}

void TodayScreenDataMgr_Close(void *hMap, void *pMapBase)
{
    munmap(pMapBase, sizeof(TodayData));
}

void TodayScreenDataMgr_Init(TodayData *data)
{
    memset(data, 0, sizeof(TodayData));
}

void TodayScreenDataMgr_getTodayData(TodayData *data, char *html, int *pdwHeight, int *pdwTicks)
{
    strcpy(html, data->html);
    *pdwHeight = data->height;
    *pdwTicks = data->ticks;
}

int TodayScreenDataMgr_setTodayData(TodayData *data, const char *html, int height)
{
    snprintf(data->html, sizeof data->html, "%s", html);
    data->height = height;
    return ++data->ticks;
}

int TodayScreenDataMgr_TodayDataChanged(TodayData *data, int ticks)
{
    return data->ticks != ticks;
}

void TodayScreenDataMgr_getMaxHtmlCharacters(int *maxCharacters)
{
    *maxCharacters = MAX_HTML_CHARACTERS;
}
