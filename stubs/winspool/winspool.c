/*
 * Stand-in for the Windows print spooler (winspool.drv), built as libwinspool.drv.so so that
 * Mono loads it for the six calls that 004_SyveTiaRasterizerHelper/src/Printer.cs declares.
 * Drivers and printers are kept as files in a folder: $SYVETIA_SPOOL_DIR, else ~/.syvetia-spool.
 *   driver/             the printer driver folder (GetPrinterDriverDirectory)
 *   drivers/<name>      one record per added driver
 *   printers/<name>     one record per added printer
 * Under Mono, strings arrive as UTF-8 and errno is what Marshal.GetLastWin32Error answers.
 */
#include <errno.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>
#include <unistd.h>

#define ERROR_FILE_NOT_FOUND 2
#define ERROR_INVALID_LEVEL 124
#define ERROR_UNKNOWN_PRINTER_DRIVER 1797
#define ERROR_INVALID_PRINTER_NAME 1801
#define ERROR_PRINTER_ALREADY_EXISTS 1802

typedef struct {
    uint32_t cVersion;
    char *pName, *pEnvironment, *pDriverPath, *pDataFile, *pConfigFile, *pHelpFile,
         *pDependentFiles, *pMonitorName, *pDefaultDataType;
} DRIVER_INFO_3;

typedef struct {
    char *pServerName, *pPrinterName, *pShareName, *pPortName, *pDriverName, *pComment, *pLocation;
    void *pDevMode;
    char *pSepFile, *pPrintProcessor, *pDatatype, *pParameters;
    void *pSecurityDescriptor;
    uint32_t Attributes, Priority, DefaultPriority, StartTime, UntilTime, Status, cJobs, AveragePPM;
} PRINTER_INFO_2;

static intptr_t next_handle = 0;

/* The spool folder's sub path (sub may be empty), created on the way. */
static void spool_path(char *out, size_t size, const char *sub, const char *name)
{
    const char *dir = getenv("SYVETIA_SPOOL_DIR");
    char root[4096];
    if (dir && *dir)
        snprintf(root, sizeof root, "%s", dir);
    else
        snprintf(root, sizeof root, "%s/.syvetia-spool", getenv("HOME") ? getenv("HOME") : ".");
    mkdir(root, 0755);
    snprintf(out, size, "%s/%s", root, sub);
    mkdir(out, 0755);
    if (name)
        snprintf(out, size, "%s/%s/%s", root, sub, name);
}

static int exists(const char *path)
{
    struct stat st;
    return path && *path && stat(path, &st) == 0;
}

/* A driver file that DRIVER_INFO_3 names, where it names one, is there. */
static int driver_file_exists(const char *file)
{
    return !file || !*file || exists(file);
}

static int fail(int error)
{
    errno = error;
    return 0;
}

static const char *text(const char *s) { return s ? s : ""; }

int GetPrinterDriverDirectoryA(const char *pName, const char *pEnvironment, uint32_t level,
                               char *pDriverDirectory, uint32_t cbBuf, int32_t *pcbNeeded)
{
    char path[4096];
    spool_path(path, sizeof path, "driver", NULL);
    *pcbNeeded = (int32_t)strlen(path) + 1;
    if ((uint32_t)*pcbNeeded > cbBuf)
        return fail(122); /* ERROR_INSUFFICIENT_BUFFER */
    strcpy(pDriverDirectory, path);
    return 1;
}

int AddPrinterDriver(const char *pName, uint32_t level, DRIVER_INFO_3 *info)
{
    char path[4096];
    const char *dependent;
    FILE *record;
    if (level != 3)
        return fail(ERROR_INVALID_LEVEL);
    if (!info->pName || !*info->pName || !driver_file_exists(info->pDriverPath) ||
        !driver_file_exists(info->pDataFile) || !driver_file_exists(info->pConfigFile) ||
        !driver_file_exists(info->pHelpFile))
        return fail(ERROR_FILE_NOT_FOUND);
    for (dependent = info->pDependentFiles; dependent && *dependent; dependent += strlen(dependent) + 1)
        if (!driver_file_exists(dependent))
            return fail(ERROR_FILE_NOT_FOUND);

    spool_path(path, sizeof path, "drivers", info->pName);
    if (!(record = fopen(path, "w")))
        return fail(ERROR_FILE_NOT_FOUND);
    fprintf(record, "Version=%u\nEnvironment=%s\nDriverPath=%s\nDataFile=%s\nConfigFile=%s\nHelpFile=%s\n"
            "DefaultDataType=%s\n", info->cVersion, text(info->pEnvironment), text(info->pDriverPath),
            text(info->pDataFile), text(info->pConfigFile), text(info->pHelpFile), text(info->pDefaultDataType));
    for (dependent = info->pDependentFiles; dependent && *dependent; dependent += strlen(dependent) + 1)
        fprintf(record, "DependentFile=%s\n", dependent);
    fclose(record);
    return 1;
}

int DeletePrinterDriverA(const char *pName, const char *pEnvironment, const char *pDriverName)
{
    char path[4096];
    spool_path(path, sizeof path, "drivers", text(pDriverName));
    if (!pDriverName || !*pDriverName || unlink(path) != 0)
        return fail(ERROR_UNKNOWN_PRINTER_DRIVER);
    return 1;
}

intptr_t AddPrinter(const char *pName, uint32_t level, PRINTER_INFO_2 *info)
{
    char path[4096];
    FILE *record;
    if (level != 2)
        return fail(ERROR_INVALID_LEVEL);
    if (!info->pPrinterName || !*info->pPrinterName)
        return fail(ERROR_INVALID_PRINTER_NAME);
    spool_path(path, sizeof path, "drivers", text(info->pDriverName));
    if (!info->pDriverName || !exists(path))
        return fail(ERROR_UNKNOWN_PRINTER_DRIVER);
    spool_path(path, sizeof path, "printers", info->pPrinterName);
    if (exists(path))
        return fail(ERROR_PRINTER_ALREADY_EXISTS);
    if (!(record = fopen(path, "w")))
        return fail(ERROR_INVALID_PRINTER_NAME);
    fprintf(record, "DriverName=%s\nPortName=%s\nPrintProcessor=%s\nDatatype=%s\n", info->pDriverName,
            text(info->pPortName), text(info->pPrintProcessor), text(info->pDatatype));
    fclose(record);
    return ++next_handle;
}

int OpenPrinter(const char *szPrinter, intptr_t *hPrinter, void *pd)
{
    char path[4096];
    *hPrinter = 0;
    spool_path(path, sizeof path, "printers", text(szPrinter));
    if (!szPrinter || !*szPrinter || !exists(path))
        return fail(ERROR_INVALID_PRINTER_NAME);
    *hPrinter = ++next_handle;
    return 1;
}

int ClosePrinter(intptr_t hPrinter)
{
    return hPrinter != 0;
}
