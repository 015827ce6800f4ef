/* Stands in for the real-time subsystem's native utility library RtUtility4.0.dll (imported by 010's
 * RennoLix.RTX64.Utility.Utility): GetNumberOfLogicalCores, which ValidateRtx64Subsystem calls, and
 * GetCurrentBootLineW, whose line IsRTX64BootConfiguration reads (the OPC UA server's "RtxBooted").
 * Both answer from subsystem.txt in the stand-in's state folder (RTX64_STANDIN_DIR, default
 * <temp>/rtx64-standin, as stubs/RTX64 keeps it): the count is its LogicalCores=N line, else the machine's
 * online processors; the boot line is its BootLine= line (Windows' start options, e.g. NUMPROC=2 on a
 * machine booted for the real-time subsystem), else empty. */
#include <stdbool.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <unistd.h>

/* Copies the value of the key's Key=Value line into value; the last such line wins, as the stand-in reads
 * its keys. False when the file or the key is missing. */
static bool StandInValue(const char *name, char *value, size_t size)
{
    char path[4096], line[512];
    const char *dir = getenv("RTX64_STANDIN_DIR");
    const char *tmp = getenv("TMPDIR");
    size_t length = strlen(name);
    bool found = false;
    if (dir != NULL && *dir != '\0')
        snprintf(path, sizeof path, "%s/subsystem.txt", dir);
    else
        snprintf(path, sizeof path, "%s/rtx64-standin/subsystem.txt", tmp != NULL && *tmp != '\0' ? tmp : "/tmp");
    FILE *file = fopen(path, "r");
    if (file == NULL)
        return false;
    while (fgets(line, sizeof line, file) != NULL)
    {
        const char *key = line + strspn(line, " \t");
        if (strncasecmp(key, name, length) == 0 && key[length + strspn(key + length, " \t")] == '=')
        {
            snprintf(value, size, "%s", strchr(key, '=') + 1);
            value[strcspn(value, "\r\n")] = '\0';
            found = true;
        }
    }
    fclose(file);
    return found;
}

bool GetNumberOfLogicalCores(uint32_t *numCores)
{
    char value[512];
    long cores = StandInValue("LogicalCores", value, sizeof value) ? strtol(value, NULL, 10) : -1;
    if (cores <= 0)
        cores = sysconf(_SC_NPROCESSORS_ONLN);
    if (cores <= 0)
        return false;
    *numCores = (uint32_t)cores;
    return true;
}

/* Writes the boot line into the caller's buffer of length characters, in the platform's native strings
 * (one byte a character here), the width Marshal.PtrToStringAuto reads back. */
bool GetCurrentBootLineW(char *bootLine, uint64_t length)
{
    char value[512] = "";
    if (bootLine == NULL || length == 0)
        return false;
    StandInValue("BootLine", value, sizeof value);
    snprintf(bootLine, length, "%s", value);
    return true;
}
