/* Stands in for the real-time subsystem's native utility library RtUtility4.0.dll (imported by 010's
 * RennoLix.RTX64.Utility.Utility): GetNumberOfLogicalCores, which ValidateRtx64Subsystem calls, and
 * GetCurrentBootLineW, whose line IsRTX64BootConfiguration reads (the OPC UA server's "RtxBooted").
 * Both answer from subsystem.txt in the stand-in's state folder (RTX64_STANDIN_DIR, default
 * <temp>/rtx64-standin, as stubs/RTX64 keeps it): the count is its LogicalCores=N line, else the machine's
 * online processors; the boot line is its BootLine= line (Windows' start options, e.g. NUMPROC=2 on a
 * machine booted for the real-time subsystem), else empty. GetSubsystemExtendedStatusW describes the
 * subsystem's state, its State= line as stubs/RTX64 writes it (STOPPED when missing), and ErrorCodeToStringW
 * gives the message of each error that stubs/RTX64 reports as a native call's last error. */
#include <errno.h>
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

#define ERROR_INSUFFICIENT_BUFFER 122
#define ERROR_MR_MID_NOT_FOUND 317

/* The subsystem's states by their value (Control.SubsystemState), with the text each is shown by. */
static const char *const States[][2] =
{
    { "STOPPED", "Stopped" }, { "STARTED", "Started" }, { "ERROR", "Error" }, { "UNKNOWN", "Unknown" },
    { "TRANSITIONING", "Transitioning" }, { "NOT_CONFIGURED", "Not configured" }
};

/* Writes the subsystem's state as text into the caller's buffer of length bytes (native strings, as
 * GetCurrentBootLineW); fails with ERROR_INSUFFICIENT_BUFFER when it does not fit. */
bool GetSubsystemExtendedStatusW(char *status, size_t length)
{
    char value[512];
    const char *text = States[0][1];
    if (StandInValue("State", value, sizeof value))
        for (size_t i = 0; i < sizeof States / sizeof States[0]; i++)
            if (strcasecmp(value, States[i][0]) == 0)
                text = States[i][1];
    if (status == NULL || strlen(text) >= length)
    {
        errno = ERROR_INSUFFICIENT_BUFFER;
        return false;
    }
    snprintf(status, length, "%s", text);
    return true;
}

/* The errors that the subsystem's stand-in sets: Windows' own and the subsystem's (0x20000000 and up). */
static const struct { uint32_t code; const char *text; } Messages[] =
{
    { 2, "The system cannot find the file specified." },
    { 3, "The system cannot find the path specified." },
    { 5, "Access is denied." },
    { 6, "The handle is invalid." },
    { 87, "The parameter is incorrect." },
    { ERROR_INSUFFICIENT_BUFFER, "The data area passed to a system call is too small." },
    { 183, "Cannot create a file when that file already exists." },
    { 0x20000024, "The RTX64 subsystem is not started but an operation was attempted that requires it to be started." },
    { 0x2000004B, "Network interface configuration IPv4 address is invalid." },
    { 0x2000004C, "Network interface configuration netmask is invalid." },
    { 0x200000BD, "A network interface using the same device was found." },
    { 0x20000101, "Another network interface already uses this IPv4 address." }
};

/* Writes the error's message into the caller's buffer of count UTF-16 characters; an unknown code fails
 * with ERROR_MR_MID_NOT_FOUND, as Windows has no message for it. */
bool ErrorCodeToStringW(uint32_t errorCode, uint16_t *message, size_t count)
{
    for (size_t i = 0; i < sizeof Messages / sizeof Messages[0]; i++)
    {
        if (Messages[i].code != errorCode)
            continue;
        size_t length = strlen(Messages[i].text);
        if (message == NULL || length >= count)
        {
            errno = ERROR_INSUFFICIENT_BUFFER;
            return false;
        }
        for (size_t c = 0; c <= length; c++)
            message[c] = (unsigned char)Messages[i].text[c];
        return true;
    }
    errno = ERROR_MR_MID_NOT_FOUND;
    return false;
}
