/*
 * Stands in for BrotherHelpReg\SetBrHelpReg.dll, which removes the help application's registry
 * entries. The entries live in a text file named by BRHELPREG_STORE (default brhelpreg.txt in the
 * temp dir), one a line: "Reg<TAB>section[<TAB>values]" for a help registration and
 * "Autorun<TAB>file path" for an autorun entry. Keys match case-insensitively, as registry names do.
 * SetReg and SetAutorunReg (called by the installer's BrotherHelpSetting) add an entry in place of
 * an earlier one with the same key.
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>

static void store_path(char *path, size_t size)
{
    const char *env = getenv("BRHELPREG_STORE");
    const char *tmp = getenv("TMPDIR");
    if (env && *env)
        snprintf(path, size, "%s", env);
    else
        snprintf(path, size, "%s/brhelpreg.txt", tmp && *tmp ? tmp : "/tmp");
}

static void remove_entries(const char *kind, const char *key)
{
    char path[4096], temp[4200], line[8192];
    store_path(path, sizeof path);
    snprintf(temp, sizeof temp, "%s.new", path);
    FILE *in = fopen(path, "r");
    if (!in)
        return;
    FILE *out = fopen(temp, "w");
    if (!out)
    {
        fclose(in);
        return;
    }
    size_t kindLength = strlen(kind), keyLength = strlen(key);
    while (fgets(line, sizeof line, in))
    {
        /* The key ends at a tab, the line end or the file end (strchr also finds the NUL). */
        const char *k = line + kindLength + 1;
        int match = strncmp(line, kind, kindLength) == 0 && line[kindLength] == '\t'
            && strncasecmp(k, key, keyLength) == 0 && strchr("\t\r\n", k[keyLength]);
        if (!match)
            fputs(line, out);
    }
    fclose(in);
    fclose(out);
    rename(temp, path);
}

void RemoveReg(const char *section)
{
    remove_entries("Reg", section);
}

void RemoveAutorunReg(const char *filePath)
{
    remove_entries("Autorun", filePath);
}

static void add_entry(const char *kind, const char *key, const char *values)
{
    char path[4096];
    remove_entries(kind, key);
    store_path(path, sizeof path);
    FILE *out = fopen(path, "a");
    if (!out)
        return;
    fprintf(out, "%s\t%s%s\n", kind, key, values);
    fclose(out);
}

void SetReg(const char *section, const char *modelName, const char *bscModel)
{
    char values[4200];
    snprintf(values, sizeof values, "\t%s\t%s", modelName, bscModel);
    add_entry("Reg", section, values);
}

void SetAutorunReg(const char *filePath)
{
    add_entry("Autorun", filePath, "");
}
