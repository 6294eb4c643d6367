/*
 * Stand-in for Windows' kernel32 private profile API (GetPrivateProfileString and
 * WritePrivateProfileString, ANSI), which Mono on Linux lacks. Built as libkernel32.so beside
 * the assembly, where Mono finds it for DllImport("kernel32"). INI files: [section] lines and
 * key=value lines; section and key names match without regard to case.
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <ctype.h>

static char *trim(char *s)
{
    char *end;
    while (isspace((unsigned char)*s)) s++;
    end = s + strlen(s);
    while (end > s && isspace((unsigned char)end[-1])) *--end = '\0';
    return s;
}

/* A "[name]" line: sets *in_section to whether name is section and returns 1; else returns 0. */
static int section_line(char *s, const char *section, int *in_section)
{
    char *close;
    if (*s != '[') return 0;
    close = strchr(s, ']');
    if (close) *close = '\0';
    *in_section = strcasecmp(trim(s + 1), section) == 0;
    return 1;
}

/* A "key=value" line for key: returns the trimmed value; else NULL. */
static char *key_value(char *s, const char *key)
{
    char *eq = strchr(s, '=');
    if (!eq) return NULL;
    *eq = '\0';
    return strcasecmp(trim(s), key) == 0 ? trim(eq + 1) : NULL;
}

/* Finds key in section; copies its value into out (size bytes) and returns 1, or returns 0. */
static int find_value(const char *section, const char *key, const char *file, char *out, size_t size)
{
    char line[4096], *s, *found_value;
    int in_section = 0, found = 0;
    FILE *f = fopen(file, "r");
    if (!f) return 0;
    while (!found && fgets(line, sizeof line, f)) {
        s = trim(line);
        if (!section_line(s, section, &in_section) && in_section && (found_value = key_value(s, key)) != NULL) {
            snprintf(out, size, "%s", found_value);
            found = 1;
        }
    }
    fclose(f);
    return found;
}

int GetPrivateProfileString(const char *section, const char *key, const char *def,
                            char *value, int size, const char *file)
{
    char found[4096];
    const char *result = def ? def : "";
    int n;
    if (size <= 0) return 0;
    if (section && key && find_value(section, key, file, found, sizeof found))
        result = found;
    n = (int)strlen(result);
    if (n > size - 1) n = size - 1;
    memcpy(value, result, n);
    value[n] = '\0';
    return n;
}

int WritePrivateProfileString(const char *section, const char *key, const char *value, const char *file)
{
    char line[4096], copy[4096], *s;
    int in_section = 0, was_in_section, section_seen = 0, written = 0, ok = 0;
    char *text = NULL;
    size_t len = 0;
    FILE *out = open_memstream(&text, &len);
    FILE *f = fopen(file, "r");

    while (f && fgets(line, sizeof line, f)) {
        snprintf(copy, sizeof copy, "%s", line);
        s = trim(copy);
        was_in_section = in_section;
        if (section_line(s, section, &in_section)) {
            /* Leaving the section without the key: add it at the section's end. */
            if (was_in_section && !written) {
                fprintf(out, "%s=%s\n", key, value);
                written = 1;
            }
            section_seen |= in_section;
        } else if (in_section && key_value(s, key) != NULL) {
            if (!written) fprintf(out, "%s=%s\n", key, value);
            written = 1;
            continue;
        }
        fputs(line, out);
        if (line[strlen(line) - 1] != '\n') fputc('\n', out);
    }
    if (f) fclose(f);
    if (!written) {
        if (!section_seen) fprintf(out, "[%s]\n", section);
        fprintf(out, "%s=%s\n", key, value);
    }
    fclose(out);

    f = fopen(file, "w");
    if (f) {
        ok = fwrite(text, 1, len, f) == len;
        fclose(f);
    }
    free(text);
    return ok;
}
