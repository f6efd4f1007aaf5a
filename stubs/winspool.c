/*
 * Stand-in for winspool.drv, the Windows print spooler, with the printers it serves.
 * Loaded by Mono through the dllmap in the assembly's .config file; strings are UTF-8.
 *
 * Setting: WINSPOOL_DIR names a folder that holds
 *   printers        the local printers, one name a line, in enumeration order
 *   default         the default printer's name (missing or empty: no default)
 *   jobs/<printer>/ each printer's jobs in order, 0001.txt, 0002.txt, ...
 */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>

#define MAX_PRINTERS 64
#define NAME_SIZE 256

typedef struct {
    char *pServerName, *pPrinterName, *pShareName, *pPortName, *pDriverName, *pComment, *pLocation;
    void *pDevMode;
    char *pSepFile, *pPrintProcessor, *pDatatype, *pParameters;
    void *pSecurityDescriptor;
    uint32_t Attributes, Priority, DefaultPriority, StartTime, UntilTime, Status, cJobs, AveragePPM;
} PRINTER_INFO_2;

typedef struct {
    char name[NAME_SIZE];
    FILE *job;
} PRINTER_HANDLE;

static void setting_path(char *out, size_t size, const char *name)
{
    const char *dir = getenv("WINSPOOL_DIR");
    snprintf(out, size, "%s/%s", dir ? dir : ".", name);
}

/* Reads up to max lines of a setting file, without their line ends; returns how many. */
static int read_lines(const char *name, char lines[][NAME_SIZE], int max)
{
    char path[4096];
    int n = 0;
    setting_path(path, sizeof path, name);
    FILE *f = fopen(path, "r");
    if (!f)
        return 0;
    while (n < max && fgets(lines[n], NAME_SIZE, f)) {
        lines[n][strcspn(lines[n], "\r\n")] = '\0';
        if (lines[n][0])
            n++;
    }
    fclose(f);
    return n;
}

static int is_printer(const char *name)
{
    char printers[MAX_PRINTERS][NAME_SIZE];
    int n = read_lines("printers", printers, MAX_PRINTERS);
    for (int i = 0; name && i < n; i++)
        if (strcmp(printers[i], name) == 0)
            return 1;
    return 0;
}

/* size is in characters and includes the terminator, both ways. */
int GetDefaultPrinter(char *buffer, int *size)
{
    char name[1][NAME_SIZE];
    if (!read_lines("default", name, 1))
        return 0;
    int needed = (int)strlen(name[0]) + 1;
    if (!buffer || *size < needed) {
        *size = needed;
        return 0;
    }
    memcpy(buffer, name[0], needed);
    *size = needed;
    return 1;
}

int SetDefaultPrinter(const char *name)
{
    char path[4096];
    if (!is_printer(name))
        return 0;
    setting_path(path, sizeof path, "default");
    FILE *f = fopen(path, "w");
    if (!f)
        return 0;
    fprintf(f, "%s\n", name);
    fclose(f);
    return 1;
}

/* Every listed printer is local. The records come first in the buffer, their strings after. */
int EnumPrinters(uint32_t flags, const char *name, uint32_t level, uint8_t *buffer, uint32_t size,
                 uint32_t *needed, uint32_t *returned)
{
    char printers[MAX_PRINTERS][NAME_SIZE], def[1][NAME_SIZE] = {""};
    int n = read_lines("printers", printers, MAX_PRINTERS);
    uint32_t total = n * sizeof(PRINTER_INFO_2);
    if (level != 2)
        return 0;
    read_lines("default", def, 1);
    for (int i = 0; i < n; i++)
        total += strlen(printers[i]) + 1;
    *needed = total;
    *returned = 0;
    if (!buffer || size < total)
        return 0;
    PRINTER_INFO_2 *records = (PRINTER_INFO_2 *)buffer;
    char *strings = (char *)(records + n);
    memset(records, 0, n * sizeof(PRINTER_INFO_2));
    for (int i = 0; i < n; i++) {
        records[i].pPrinterName = strcpy(strings, printers[i]);
        strings += strlen(printers[i]) + 1;
        records[i].Attributes = 0x40 | (strcmp(printers[i], def[0]) == 0 ? 0x4 : 0); /* LOCAL, DEFAULT */
        records[i].Priority = records[i].DefaultPriority = 1;
    }
    *returned = n;
    return 1;
}

int OpenPrinter(const char *name, PRINTER_HANDLE **printer, void *defaults)
{
    *printer = NULL;
    if (!is_printer(name))
        return 0;
    *printer = calloc(1, sizeof(PRINTER_HANDLE));
    snprintf((*printer)->name, NAME_SIZE, "%s", name);
    return 1;
}

/* Starts the printer's next job file; returns the job number, or 0. */
uint32_t StartDocPrinter(PRINTER_HANDLE *printer, uint32_t level, void *docInfo)
{
    char path[4096], job[4096];
    uint32_t number = 1;
    struct stat st;
    if (!printer || printer->job)
        return 0;
    setting_path(path, sizeof path, "jobs");
    mkdir(path, 0777);
    snprintf(path + strlen(path), sizeof path - strlen(path), "/%s", printer->name);
    mkdir(path, 0777);
    do
        snprintf(job, sizeof job, "%s/%04u.txt", path, number++);
    while (stat(job, &st) == 0);
    printer->job = fopen(job, "w");
    return printer->job ? number - 1 : 0;
}

int WritePrinter(PRINTER_HANDLE *printer, const void *data, uint32_t size, uint32_t *written)
{
    *written = printer && printer->job ? (uint32_t)fwrite(data, 1, size, printer->job) : 0;
    return *written == size;
}

int EndDocPrinter(PRINTER_HANDLE *printer)
{
    if (!printer || !printer->job)
        return 0;
    fclose(printer->job);
    printer->job = NULL;
    return 1;
}

int ClosePrinter(PRINTER_HANDLE *printer)
{
    if (!printer)
        return 0;
    EndDocPrinter(printer);
    free(printer);
    return 1;
}
