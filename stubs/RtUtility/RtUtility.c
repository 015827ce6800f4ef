/* Stands in for the real-time subsystem's native utility library RtUtility4.0.dll (imported by 010's
 * RennoLix.RTX64.Utility.Utility): only GetNumberOfLogicalCores, which ValidateRtx64Subsystem calls.
 * The count is the LogicalCores=N line of subsystem.txt in the stand-in's state folder (RTX64_STANDIN_DIR,
 * default <temp>/rtx64-standin, as stubs/RTX64 keeps it), else the machine's online processors. */
#include <stdbool.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <unistd.h>

static long StandInLogicalCores(void)
{
    char path[4096], line[512];
    const char *dir = getenv("RTX64_STANDIN_DIR");
    const char *tmp = getenv("TMPDIR");
    long cores = -1;
    if (dir != NULL && *dir != '\0')
        snprintf(path, sizeof path, "%s/subsystem.txt", dir);
    else
        snprintf(path, sizeof path, "%s/rtx64-standin/subsystem.txt", tmp != NULL && *tmp != '\0' ? tmp : "/tmp");
    FILE *file = fopen(path, "r");
    if (file == NULL)
        return -1;
    /* Key=Value lines; the last LogicalCores line wins, as the stand-in reads its keys. */
    while (fgets(line, sizeof line, file) != NULL)
    {
        const char *key = line + strspn(line, " \t");
        if (strncasecmp(key, "LogicalCores", 12) == 0 && key[12 + strspn(key + 12, " \t")] == '=')
            cores = strtol(strchr(key, '=') + 1, NULL, 10);
    }
    fclose(file);
    return cores;
}

bool GetNumberOfLogicalCores(uint32_t *numCores)
{
    long cores = StandInLogicalCores();
    if (cores <= 0)
        cores = sysconf(_SC_NPROCESSORS_ONLN);
    if (cores <= 0)
        return false;
    *numCores = (uint32_t)cores;
    return true;
}
