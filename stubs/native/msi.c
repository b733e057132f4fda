/*
 * Stands in for msi.dll (Windows Installer). A package is a text file of Property=Value lines
 * (ProductCode, ProductName, ProductVersion, UpgradeCode, ...). Installing records the product as
 * "ProductCode<TAB>UpgradeCode<TAB>ProductVersion<TAB>ProductName" in the products file named by
 * MSI_PRODUCTS (default msi-products.txt in the temp dir); queries answer from it and removing a
 * product deletes its line. A package's "Registry=Key|Name|Value" lines are its registry table:
 * installing writes each string value through the running Mono's Microsoft.Win32.Registry, with
 * [SourceDir] in the value replaced by the package's folder and [Name] by the Name=Value property of
 * the install's command line (empty when it is not set). Results are Windows Installer error codes.
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <mono/jit/jit.h>
#include <mono/metadata/appdomain.h>

#define ERROR_SUCCESS 0
#define ERROR_INVALID_HANDLE 6
#define ERROR_MORE_DATA 234
#define ERROR_NO_MORE_ITEMS 259
#define ERROR_UNKNOWN_PRODUCT 1605
#define ERROR_UNKNOWN_PROPERTY 1608
#define ERROR_INSTALL_PACKAGE_OPEN_FAILED 1619
#define ERROR_INSTALL_PACKAGE_INVALID 1620
#define INSTALLSTATE_UNKNOWN -1
#define INSTALLSTATE_ABSENT 2
#define INSTALLSTATE_DEFAULT 5

enum { CODE, UPGRADE, VERSION, NAME, FIELDS };

static int uiLevel = 1;
static char logFile[4096];

static void products_path(char *path, size_t size)
{
    const char *env = getenv("MSI_PRODUCTS");
    const char *tmp = getenv("TMPDIR");
    if (env && *env)
        snprintf(path, size, "%s", env);
    else
        snprintf(path, size, "%s/msi-products.txt", tmp && *tmp ? tmp : "/tmp");
}

static char *read_file(const char *path)
{
    FILE *f = path ? fopen(path, "rb") : NULL;
    if (!f)
        return NULL;
    fseek(f, 0, SEEK_END);
    long size = ftell(f);
    rewind(f);
    char *text = calloc(size + 1, 1);
    fread(text, 1, size, f);
    fclose(f);
    return text;
}

/* Copies the value of a "Name=Value" line of a package into value; empty when it is not set. */
static void package_property(const char *text, const char *name, char *value, size_t size)
{
    size_t length = strlen(name);
    value[0] = '\0';
    for (const char *line = text; line && *line; line = strchr(line, '\n') ? strchr(line, '\n') + 1 : NULL)
    {
        if (strncmp(line, name, length) == 0 && line[length] == '=')
        {
            snprintf(value, size, "%.*s", (int)strcspn(line + length + 1, "\r\n"), line + length + 1);
            return;
        }
    }
}

/* Splits a products-file line into its fields; the line is changed in place. */
static void split(char *line, char *fields[FIELDS])
{
    line[strcspn(line, "\r\n")] = '\0';
    for (int i = 0; i < FIELDS; i++)
    {
        fields[i] = line;
        line += strcspn(line, "\t");
        if (*line)
            *line++ = '\0';
    }
}

/* Finds the product's line; fields point into line. Returns 0 when it is not installed. */
static int find_product(const char *code, char *line, size_t size, char *fields[FIELDS])
{
    char path[4096];
    int found = 0;
    products_path(path, sizeof path);
    FILE *f = fopen(path, "r");
    while (f && !found && fgets(line, size, f))
    {
        split(line, fields);
        found = code && strcasecmp(fields[CODE], code) == 0;
    }
    if (f)
        fclose(f);
    return found;
}

/* Rewrites the products file without the product's line, then appends record if there is one. */
static void rewrite_products(const char *code, const char *record)
{
    char path[4096], temp[4200], line[4096], copy[4096];
    char *fields[FIELDS];
    products_path(path, sizeof path);
    snprintf(temp, sizeof temp, "%s.new", path);
    FILE *in = fopen(path, "r");
    FILE *out = fopen(temp, "w");
    while (in && fgets(line, sizeof line, in))
    {
        strcpy(copy, line);
        split(copy, fields);
        if (strcasecmp(fields[CODE], code) != 0)
            fputs(line, out);
    }
    if (record)
        fputs(record, out);
    if (in)
        fclose(in);
    fclose(out);
    rename(temp, path);
}

/* Copies the value of the NAME=value property of a command line into value; empty when it is not
 * set. Properties are separated by spaces outside double quotes, and the quotes are dropped. */
static void command_property(const char *commandLine, const char *name, char *value, size_t size)
{
    size_t length = strlen(name), n = 0;
    value[0] = '\0';
    for (const char *p = commandLine ? commandLine : ""; *p;)
    {
        int quoted = 0, match;
        while (*p == ' ')
            p++;
        if ((match = strncmp(p, name, length) == 0 && p[length] == '='))
            p += length + 1;
        for (; *p && (quoted || *p != ' '); p++)
        {
            if (*p == '"')
                quoted = !quoted;
            else if (match && n + 1 < size)
                value[n++] = *p;
        }
        if (match)
        {
            value[n] = '\0';
            return;
        }
    }
}

/* Writes the package's Registry lines through Registry.SetValue(key, name, value). */
static void write_registry(const char *text, const char *packagePath, const char *commandLine)
{
    char line[4096], value[8192], sourceDir[4096], property[4096], bracket[256];
    MonoMethod *setValue = mono_class_get_method_from_name(
        mono_class_from_name(mono_get_corlib(), "Microsoft.Win32", "Registry"), "SetValue", 3);
    snprintf(sourceDir, sizeof sourceDir, "%.*s", (int)(strrchr(packagePath, '/') ? strrchr(packagePath, '/') - packagePath + 1 : 0), packagePath);
    for (const char *next = text; next && *next; next = strchr(next, '\n') ? strchr(next, '\n') + 1 : NULL)
    {
        char *key = line, *name, *data;
        snprintf(line, sizeof line, "%.*s", (int)strcspn(next, "\r\n"), next);
        if (strncmp(line, "Registry=", 9) != 0 || !(name = strchr(key += 9, '|')) || !(data = strchr(name + 1, '|')))
            continue;
        *name++ = *data++ = '\0';
        size_t n = 0;
        for (const char *p = data; *p && n + 1 < sizeof value;)
        {
            const char *end = *p == '[' ? strchr(p, ']') : NULL;
            if (!end)
            {
                value[n++] = *p++;
                continue;
            }
            snprintf(bracket, sizeof bracket, "%.*s", (int)(end - p - 1), p + 1);
            if (strcmp(bracket, "SourceDir") == 0)
                snprintf(property, sizeof property, "%s", sourceDir);
            else
                command_property(commandLine, bracket, property, sizeof property);
            n += snprintf(value + n, sizeof value - n, "%s", property);
            p = end + 1;
        }
        value[n < sizeof value ? n : sizeof value - 1] = '\0';
        MonoDomain *domain = mono_domain_get();
        void *args[] = { mono_string_new(domain, key), mono_string_new(domain, name), mono_string_new(domain, value) };
        mono_runtime_invoke(setValue, NULL, args, NULL);
    }
}

static void write_log(const char *action, const char *what, unsigned result)
{
    FILE *f = logFile[0] ? fopen(logFile, "a") : NULL;
    if (f)
    {
        fprintf(f, "%s %s: %u\n", action, what, result);
        fclose(f);
    }
}

static unsigned copy_out(const char *value, char *buffer, unsigned *length)
{
    unsigned needed = (unsigned)strlen(value);
    if (*length <= needed)
    {
        *length = needed;
        return ERROR_MORE_DATA;
    }
    strcpy(buffer, value);
    *length = needed;
    return ERROR_SUCCESS;
}

int MsiSetInternalUI(int level, void *window)
{
    int previous = uiLevel;
    uiLevel = level;
    return previous;
}

unsigned MsiEnableLog(unsigned logMode, const char *path, unsigned attributes)
{
    snprintf(logFile, sizeof logFile, "%s", logMode && path ? path : "");
    return ERROR_SUCCESS;
}

unsigned MsiInstallProduct(const char *packagePath, const char *commandLine)
{
    char code[256], upgrade[256], version[256], name[1024], record[2048];
    unsigned result = ERROR_SUCCESS;
    char *text = read_file(packagePath);
    if (!text)
        result = ERROR_INSTALL_PACKAGE_OPEN_FAILED;
    else
    {
        package_property(text, "ProductCode", code, sizeof code);
        package_property(text, "UpgradeCode", upgrade, sizeof upgrade);
        package_property(text, "ProductVersion", version, sizeof version);
        package_property(text, "ProductName", name, sizeof name);
        if (!code[0])
            result = ERROR_INSTALL_PACKAGE_INVALID;
        else
        {
            snprintf(record, sizeof record, "%s\t%s\t%s\t%s\n", code, upgrade, version, name);
            rewrite_products(code, record);
            write_registry(text, packagePath, commandLine);
        }
        free(text);
    }
    write_log("Install", packagePath ? packagePath : "", result);
    return result;
}

unsigned MsiConfigureProduct(const char *product, int installLevel, int installState)
{
    char line[4096];
    char *fields[FIELDS];
    unsigned result = ERROR_SUCCESS;
    if (!find_product(product, line, sizeof line, fields))
        result = ERROR_UNKNOWN_PRODUCT;
    else if (installState == INSTALLSTATE_ABSENT)
        rewrite_products(product, NULL);
    write_log("Configure", product ? product : "", result);
    return result;
}

int MsiQueryProductState(const char *product)
{
    char line[4096];
    char *fields[FIELDS];
    return find_product(product, line, sizeof line, fields) ? INSTALLSTATE_DEFAULT : INSTALLSTATE_UNKNOWN;
}

unsigned MsiGetProductInfo(const char *product, const char *property, char *value, unsigned *length)
{
    char line[4096];
    char *fields[FIELDS];
    if (!find_product(product, line, sizeof line, fields))
        return ERROR_UNKNOWN_PRODUCT;
    if (strcmp(property, "VersionString") == 0)
        return copy_out(fields[VERSION], value, length);
    if (strcmp(property, "ProductName") == 0)
        return copy_out(fields[NAME], value, length);
    return ERROR_UNKNOWN_PROPERTY;
}

unsigned MsiOpenPackageEx(const char *packagePath, unsigned options, void **handle)
{
    *handle = read_file(packagePath);
    return *handle ? ERROR_SUCCESS : ERROR_INSTALL_PACKAGE_OPEN_FAILED;
}

unsigned MsiGetProperty(void *handle, const char *name, char *value, unsigned *length)
{
    char property[4096];
    if (!handle)
        return ERROR_INVALID_HANDLE;
    package_property(handle, name, property, sizeof property);
    return copy_out(property, value, length);
}

unsigned MsiCloseHandle(void *handle)
{
    free(handle);
    return ERROR_SUCCESS;
}

unsigned MsiEnumRelatedProducts(const char *upgradeCode, unsigned reserved, unsigned index, char *product)
{
    char path[4096], line[4096];
    char *fields[FIELDS];
    unsigned result = ERROR_NO_MORE_ITEMS;
    products_path(path, sizeof path);
    FILE *f = fopen(path, "r");
    while (f && result != ERROR_SUCCESS && fgets(line, sizeof line, f))
    {
        split(line, fields);
        if (strcasecmp(fields[UPGRADE], upgradeCode) == 0 && index-- == 0)
        {
            strcpy(product, fields[CODE]);
            result = ERROR_SUCCESS;
        }
    }
    if (f)
        fclose(f);
    return result;
}
