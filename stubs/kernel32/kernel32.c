/*
 * Stand-in for the two kernel32 profile functions that IxreLia.IniFile calls through P/Invoke
 * ("kernel32"), for Linux where kernel32 does not exist: GetPrivateProfileString and
 * WritePrivateProfileString on INI files. Sections and keys match without regard to case, values
 * are trimmed and lose one pair of surrounding quotes; a file name that differs only in case is
 * found too. Built into libkernel32.so beside Mercator.dll by src/Mercator.csproj.
 */
#include <dirent.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <ctype.h>

#define LINE 4096

static char *trim(char *s)
{
    char *end;
    while (isspace((unsigned char)*s)) s++;
    end = s + strlen(s);
    while (end > s && isspace((unsigned char)end[-1])) *--end = 0;
    return s;
}

/* The path as given, or the file of its folder whose name matches it without regard to case. */
static void resolve(const char *path, char *out, size_t size)
{
    const char *slash = strrchr(path, '/');
    char dir[LINE / 2];
    DIR *d;
    struct dirent *e;
    snprintf(out, size, "%s", path);
    FILE *f = fopen(path, "r");
    if (f) { fclose(f); return; }
    if (!slash) return;
    snprintf(dir, sizeof dir, "%.*s", (int)(slash - path), path);
    if (!(d = opendir(dir[0] ? dir : "/"))) return;
    while ((e = readdir(d)))
        if (strcasecmp(e->d_name, slash + 1) == 0) { snprintf(out, size, "%s/%s", dir, e->d_name); break; }
    closedir(d);
}

/* Is line the header of section? */
static int is_section(char *line, const char *section)
{
    char *s = trim(line), *close;
    if (*s != '[' || !(close = strchr(s, ']'))) return 0;
    *close = 0;
    return strcasecmp(trim(s + 1), section) == 0;
}

/* Is line "key=..."? Then *value points at the value. */
static int is_key(char *line, const char *key, char **value)
{
    char *eq = strchr(line, '=');
    if (!eq || trim(line)[0] == '[') return 0;
    *eq = 0;
    int match = strcasecmp(trim(line), key) == 0;
    *eq = '=';
    *value = eq + 1;
    return match;
}

int GetPrivateProfileString(const char *section, const char *key, const char *def, char *ret, int size, const char *path)
{
    char file[LINE], line[LINE], copy[LINE], *value;
    const char *result = def ? def : "";
    char found[LINE];
    int in = 0;
    FILE *f;
    resolve(path, file, sizeof file);
    if ((f = fopen(file, "r")))
    {
        while (fgets(line, sizeof line, f))
        {
            strcpy(copy, line);
            if (trim(copy)[0] == '[') { in = is_section(copy, section); continue; }
            if (in && is_key(line, key, &value))
            {
                char *v = trim(value);
                size_t n = strlen(v);
                if (n >= 2 && (v[0] == '"' || v[0] == '\'') && v[n - 1] == v[0]) { v[n - 1] = 0; v++; }
                snprintf(found, sizeof found, "%s", v);
                result = found;
                break;
            }
        }
        fclose(f);
    }
    if (size <= 0) return 0;
    snprintf(ret, size, "%s", result);
    return (int)strlen(ret);
}

/* Sets key of section to val; a null val removes the key, a null key removes the section. */
long WritePrivateProfileString(const char *section, const char *key, const char *val, const char *path)
{
    char file[LINE], copy[LINE], *value, **lines = NULL;
    int count = 0, i, in = 0, start = -1, end = -1, at = -1;
    FILE *f;
    resolve(path, file, sizeof file);
    if ((f = fopen(file, "r")))
    {
        char line[LINE];
        while (fgets(line, sizeof line, f))
        {
            lines = realloc(lines, (count + 1) * sizeof *lines);
            lines[count++] = strdup(line);
        }
        fclose(f);
    }
    /* the section runs from its header (start) to the line before the next header (end) */
    for (i = 0; i < count; i++)
    {
        strcpy(copy, lines[i]);
        if (trim(copy)[0] == '[')
        {
            if (in) break;
            in = is_section(copy, section);
            if (in) start = i;
            continue;
        }
        strcpy(copy, lines[i]);
        if (in && key && at < 0 && is_key(copy, key, &value)) at = i;
    }
    end = i;
    if (!(f = fopen(file, "w"))) return 0;
    for (i = 0; i < count; i++)
    {
        if (start >= 0 && !key && i >= start && i < end) continue;
        if (i == at) { if (val) fprintf(f, "%s=%s\n", key, val); continue; }
        if (start >= 0 && i == end && at < 0 && key && val) fprintf(f, "%s=%s\n", key, val);
        fputs(lines[i], f);
        if (lines[i][strlen(lines[i]) - 1] != '\n') fputs("\n", f);
    }
    if (start >= 0 && end == count && at < 0 && key && val) fprintf(f, "%s=%s\n", key, val);
    if (start < 0 && key && val) fprintf(f, "[%s]\n%s=%s\n", section, key, val);
    fclose(f);
    for (i = 0; i < count; i++) free(lines[i]);
    free(lines);
    return 1;
}
