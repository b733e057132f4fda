/*
 * Stands in for BrMIBCommunication.dll, which reads and writes integer values of a printer's
 * SNMP MIB. With no device in reach, the values live in a text file of "destination oid value"
 * lines, named by BRMIB_STORE (default brmib.txt in the temp dir). Status codes as the caller's
 * ReturnCode: 0 success, 2 NoSuchError for an OID the destination does not hold, 5 OtherError.
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

static void store_path(char *path, size_t size)
{
    const char *env = getenv("BRMIB_STORE");
    const char *tmp = getenv("TMPDIR");
    if (env && *env)
        snprintf(path, size, "%s", env);
    else
        snprintf(path, size, "%s/brmib.txt", tmp && *tmp ? tmp : "/tmp");
}

int GetRequestInt(const char *destination, const char *oid, int *data)
{
    char path[4096], dest[256], name[256];
    int value, status = 2;
    store_path(path, sizeof path);
    FILE *f = fopen(path, "r");
    if (!f)
        return 2;
    while (fscanf(f, "%255s %255s %d", dest, name, &value) == 3)
    {
        if (strcmp(dest, destination) == 0 && strcmp(name, oid) == 0)
        {
            *data = value;
            status = 0;
        }
    }
    fclose(f);
    return status;
}

int SetRequestInt(const char *destination, const char *oid, int request, int *data)
{
    char path[4096];
    store_path(path, sizeof path);
    FILE *f = fopen(path, "a");
    if (!f)
        return 5;
    fprintf(f, "%s %s %d\n", destination, oid, request);
    fclose(f);
    *data = request;
    return 0;
}
