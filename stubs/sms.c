/*
 * Stand-in for sms.dll, the driver of a GSM modem (短信猫) on a serial port, with the modem.
 * Loaded by Mono through the dllmap in the assembly's .config file; strings are UTF-8.
 *
 * Setting: SMS_MODEM_DIR names a folder that holds
 *   ports   the ports with a modem attached, one a line, such as COM3
 *   inbox   the stored incoming messages, one a line: index<TAB>type<TAB>phone<TAB>text
 *   outbox  each sent message appended as a line: phone<TAB>text
 */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define LINE_SIZE 4096

static int connected;

static FILE *open_setting(const char *name, const char *mode)
{
    char path[4096];
    const char *dir = getenv("SMS_MODEM_DIR");
    snprintf(path, sizeof path, "%s/%s", dir ? dir : ".", name);
    return fopen(path, mode);
}

static int is_phone_number(const char *number)
{
    size_t digits = 0;
    if (*number == '+')
        number++;
    for (; *number; number++, digits++)
        if (*number < '0' || *number > '9')
            return 0;
    return digits >= 3 && digits <= 20;
}

uint32_t Sms_Connection(const char *copyRight, uint32_t port, uint32_t baudRate, char **mobileType, char **copyRightToCom)
{
    char line[LINE_SIZE], wanted[32];
    FILE *f = open_setting("ports", "r");
    snprintf(wanted, sizeof wanted, "COM%u", port);
    connected = 0;
    while (f && !connected && fgets(line, sizeof line, f)) {
        line[strcspn(line, "\r\n")] = '\0';
        connected = strcmp(line, wanted) == 0;
    }
    if (f)
        fclose(f);
    *mobileType = strdup(connected ? "GSM" : "");
    *copyRightToCom = strdup(connected && copyRight ? copyRight : "");
    return connected;
}

uint32_t Sms_Send(const char *telNum, const char *text)
{
    if (!connected || !telNum || !is_phone_number(telNum))
        return 0;
    FILE *f = open_setting("outbox", "a");
    if (!f)
        return 0;
    fprintf(f, "%s\t%s\n", telNum, text ? text : "");
    fclose(f);
    return 1;
}

/* Gives the stored messages of the asked type, one a line: index<TAB>phone<TAB>text. */
uint32_t Sms_Receive(const char *type, char **text)
{
    char line[LINE_SIZE];
    size_t size = 1;
    *text = calloc(1, 1);
    if (!connected)
        return 0;
    FILE *f = open_setting("inbox", "r");
    while (f && fgets(line, sizeof line, f)) {
        char *index = strtok(line, "\t\r\n"), *lineType = strtok(NULL, "\t\r\n"), *rest = strtok(NULL, "\r\n");
        if (!rest || strcmp(lineType, type ? type : "") != 0)
            continue;
        size += strlen(index) + strlen(rest) + 2;
        *text = realloc(*text, size);
        strcat(strcat(strcat(strcat(*text, index), "\t"), rest), "\n");
    }
    if (f)
        fclose(f);
    return 1;
}

uint32_t Sms_Delete(const char *index)
{
    static char lines[256][LINE_SIZE];
    int n = 0, found = 0;
    FILE *f = connected ? open_setting("inbox", "r") : NULL;
    if (!f)
        return 0;
    while (n < 256 && fgets(lines[n], LINE_SIZE, f)) {
        size_t length = strcspn(lines[n], "\t");
        if (!found && index && strlen(index) == length && strncmp(lines[n], index, length) == 0)
            found = 1;
        else
            n++;
    }
    fclose(f);
    if (found && (f = open_setting("inbox", "w"))) {
        for (int i = 0; i < n; i++)
            fputs(lines[i], f);
        fclose(f);
    }
    return found;
}
