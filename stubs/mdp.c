/*
 * Stand-in for MDP.dll, the client library of an SMS gateway, with the gateway behind it.
 * Nothing goes over the network: the host and port given to SkOpen are not used.
 * Loaded by Mono through the dllmap in the assembly's .config file; strings are UTF-8.
 *
 * Setting: MDP_GATEWAY_DIR names a folder that holds
 *   accounts  one account a line: account password points state (state ok or stopped)
 *   outbox    each delivered message appended as a line: account<TAB>exno<TAB>time<TAB>phone<TAB>text
 * Answers: 0 done, -2 no numbers or no text, 7010 no such account, 7011 wrong password,
 * 7020 not enough points, 7031 no valid number, 7032 account stopped, 10057 no such handle or
 * no session on it.
 */
#include <iconv.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define MAX_HANDLES 1024
#define MAX_ACCOUNTS 256
#define NOT_CONNECTED 10057

typedef struct {
    char name[64], password[64], state[16];
    int points;
} ACCOUNT;

static struct {
    int open;
    char account[64];
} handles[MAX_HANDLES];
static int next_handle = 1;

static FILE *open_setting(const char *name, const char *mode)
{
    char path[4096];
    const char *dir = getenv("MDP_GATEWAY_DIR");
    snprintf(path, sizeof path, "%s/%s", dir ? dir : ".", name);
    return fopen(path, mode);
}

static int load_accounts(ACCOUNT *accounts)
{
    int n = 0;
    FILE *f = open_setting("accounts", "r");
    while (f && n < MAX_ACCOUNTS && fscanf(f, "%63s %63s %d %15s", accounts[n].name, accounts[n].password,
                                            &accounts[n].points, accounts[n].state) == 4)
        n++;
    if (f)
        fclose(f);
    return n;
}

static ACCOUNT *find_account(ACCOUNT *accounts, int n, const char *name)
{
    for (int i = 0; name && i < n; i++)
        if (strcmp(accounts[i].name, name) == 0)
            return &accounts[i];
    return NULL;
}

static int is_open(int handle)
{
    return handle > 0 && handle < MAX_HANDLES && handles[handle].open;
}

static int is_logged_in(int handle)
{
    return is_open(handle) && handles[handle].account[0];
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

/* Writes text as GB2312 into a buffer of *size bytes; *size becomes the length written. */
static void write_gb2312(const char *text, uint8_t *buffer, int *size)
{
    char *in = (char *)text, *out = (char *)buffer;
    size_t inLeft = strlen(text), outLeft = *size > 0 ? *size - 1 : 0;
    iconv_t cd = iconv_open("GB2312//TRANSLIT", "UTF-8");
    if (buffer && cd != (iconv_t)-1) {
        iconv(cd, &in, &inLeft, &out, &outLeft);
        iconv_close(cd);
        *out = '\0';
    }
    *size = buffer ? (int)(out - (char *)buffer) : 0;
}

int SkOpen(const char *host, int port)
{
    if (!host || !*host || next_handle >= MAX_HANDLES)
        return 0;
    handles[next_handle].open = 1;
    handles[next_handle].account[0] = '\0';
    return next_handle++;
}

int SkSetTimeout(int handle, uint32_t timeout)
{
    return is_open(handle) ? 0 : NOT_CONNECTED;
}

int SkLogin(int handle, const char *user, const char *password)
{
    ACCOUNT accounts[MAX_ACCOUNTS];
    ACCOUNT *account = find_account(accounts, load_accounts(accounts), user);
    if (!is_open(handle))
        return NOT_CONNECTED;
    if (!account)
        return 7010;
    if (!password || strcmp(account->password, password) != 0)
        return 7011;
    if (strcmp(account->state, "stopped") == 0)
        return 7032;
    snprintf(handles[handle].account, sizeof handles[handle].account, "%s", user);
    return 0;
}

int SkKeepAlive(int handle)
{
    return is_logged_in(handle) ? 0 : NOT_CONNECTED;
}

int SkLogout(int handle)
{
    if (!is_logged_in(handle))
        return NOT_CONNECTED;
    handles[handle].account[0] = '\0';
    return 0;
}

int SkClose(int handle)
{
    if (!is_open(handle))
        return NOT_CONNECTED;
    handles[handle].open = 0;
    handles[handle].account[0] = '\0';
    return 0;
}

int SkQueryAccu(int handle, int *points)
{
    ACCOUNT accounts[MAX_ACCOUNTS];
    ACCOUNT *account = is_logged_in(handle) ? find_account(accounts, load_accounts(accounts), handles[handle].account) : NULL;
    *points = account ? account->points : 0;
    return account ? 0 : NOT_CONNECTED;
}

/*
 * Delivers msg to each number of the comma-separated mobileList, one point a message. The list
 * buffers come in with their sizes in successSize and failureSize, and get the delivered and the
 * refused numbers, comma-separated, as GB2312 text; the sizes go back as the bytes written.
 */
int SkMultiSend(int handle, int contentType, const char *time, const char *exNo, const char *mobileList,
                const char *msg, uint8_t *successList, uint8_t *failureList, int *successSize, int *failureSize)
{
    ACCOUNT accounts[MAX_ACCOUNTS];
    int n = load_accounts(accounts), delivered = 0;
    ACCOUNT *account = is_logged_in(handle) ? find_account(accounts, n, handles[handle].account) : NULL;
    char *numbers, *number, *success, *failure;
    int result = 0;
    if (!account)
        return NOT_CONNECTED;
    if (!mobileList || !*mobileList || !msg || !*msg)
        return -2;

    numbers = strdup(mobileList);
    success = calloc(1, strlen(mobileList) + 2);
    failure = calloc(1, strlen(mobileList) + 2);
    for (number = strtok(numbers, ","); number; number = strtok(NULL, ","))
        if (is_phone_number(number))
            strcat(strcat(success, *success ? "," : ""), number), delivered++;
        else
            strcat(strcat(failure, *failure ? "," : ""), number);

    if (delivered == 0)
        result = 7031;
    else if (account->points < delivered)
        result = 7020;
    else {
        FILE *f = open_setting("outbox", "a");
        strcpy(numbers, success);
        for (number = strtok(numbers, ","); f && number; number = strtok(NULL, ","))
            fprintf(f, "%s\t%s\t%s\t%s\t%s\n", account->name, exNo ? exNo : "", time ? time : "", number, msg);
        if (f)
            fclose(f);
        account->points -= delivered;
        if ((f = open_setting("accounts", "w"))) {
            for (int i = 0; i < n; i++)
                fprintf(f, "%s %s %d %s\n", accounts[i].name, accounts[i].password, accounts[i].points, accounts[i].state);
            fclose(f);
        }
    }
    if (result != 0) {
        strcat(strcat(failure, *failure && *success ? "," : ""), success);
        success[0] = '\0';
    }
    write_gb2312(success, successList, successSize);
    write_gb2312(failure, failureList, failureSize);
    free(numbers);
    free(success);
    free(failure);
    return result;
}
