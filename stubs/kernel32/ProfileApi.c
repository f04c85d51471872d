/* Stand-in for the Windows API (not Microsoft's code): the kernel32 private-profile (.ini) functions
 * that AlveTix.INIHelper calls through P/Invoke, for Mono on Linux, where kernel32 does not exist.
 * Files are read and written as text, one "[section]" line and "key=value" lines below it; section
 * and key names compare case-insensitively, as on Windows. AlveTix.dll.config maps kernel32 here. */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>

#define MAXLINES 4096
#define LINELEN 1024

typedef struct { int count; char *lines[MAXLINES]; } IniFile;

static void trim(char *s)
{
    size_t n = strlen(s);
    while (n > 0 && (s[n - 1] == '\r' || s[n - 1] == '\n' || s[n - 1] == ' ' || s[n - 1] == '\t'))
        s[--n] = 0;
    size_t i = 0;
    while (s[i] == ' ' || s[i] == '\t')
        i++;
    if (i > 0)
        memmove(s, s + i, n - i + 1);
}

static void load(const char *path, IniFile *f)
{
    char buf[LINELEN];
    FILE *fp = fopen(path, "r");
    f->count = 0;
    if (!fp)
        return;
    while (f->count < MAXLINES && fgets(buf, sizeof buf, fp)) {
        /* a UTF-8 byte order mark at the head of the file is not part of the first line */
        char *s = buf;
        if (f->count == 0 && (unsigned char)s[0] == 0xEF && (unsigned char)s[1] == 0xBB && (unsigned char)s[2] == 0xBF)
            s += 3;
        trim(s);
        f->lines[f->count++] = strdup(s);
    }
    fclose(fp);
}

static int save(const char *path, IniFile *f)
{
    FILE *fp = fopen(path, "w");
    if (!fp)
        return 0;
    for (int i = 0; i < f->count; i++)
        if (f->lines[i])
            fprintf(fp, "%s\r\n", f->lines[i]);
    fclose(fp);
    return 1;
}

static void release(IniFile *f)
{
    for (int i = 0; i < f->count; i++)
        free(f->lines[i]);
    f->count = 0;
}

/* the section name of a "[name]" line into out, or 0 when the line is no section head */
static int section_of(const char *line, char *out, size_t size)
{
    size_t n = strlen(line);
    if (n < 2 || line[0] != '[' || line[n - 1] != ']')
        return 0;
    snprintf(out, size, "%.*s", (int)(n - 2), line + 1);
    trim(out);
    return 1;
}

/* index of the head line of the section, or -1 */
static int find_section(IniFile *f, const char *section)
{
    char name[LINELEN];
    for (int i = 0; i < f->count; i++)
        if (f->lines[i] && section_of(f->lines[i], name, sizeof name) && strcasecmp(name, section) == 0)
            return i;
    return -1;
}

/* index of the line after the last line of the section that starts at head */
static int section_end(IniFile *f, int head)
{
    char name[LINELEN];
    int i = head + 1;
    while (i < f->count && !(f->lines[i] && section_of(f->lines[i], name, sizeof name)))
        i++;
    return i;
}

/* the key of a "key=value" line into out; 0 for comments and lines without "=" */
static int key_of(const char *line, char *out, size_t size)
{
    const char *eq = strchr(line, '=');
    if (!eq || line[0] == ';' || line[0] == '#')
        return 0;
    snprintf(out, size, "%.*s", (int)(eq - line), line);
    trim(out);
    return 1;
}

static int find_key(IniFile *f, int head, const char *key)
{
    char name[LINELEN];
    int end = section_end(f, head);
    for (int i = head + 1; i < end; i++)
        if (f->lines[i] && key_of(f->lines[i], name, sizeof name) && strcasecmp(name, key) == 0)
            return i;
    return -1;
}

static void insert_line(IniFile *f, int at, const char *text)
{
    if (f->count >= MAXLINES)
        return;
    memmove(&f->lines[at + 1], &f->lines[at], (size_t)(f->count - at) * sizeof(char *));
    f->lines[at] = strdup(text);
    f->count++;
}

/* appends the strings to buf, each closed by a NUL, the list closed by a second NUL; returns the
 * length without the last NUL, cut to fit as Windows does (size - 2) */
static int append(char *buf, int size, int used, const char *s)
{
    int n = (int)strlen(s);
    if (size < 2)
        return used;
    if (used + n + 2 > size)
        n = size - 2 - used;
    if (n < 0)
        return used;
    memcpy(buf + used, s, (size_t)n);
    used += n;
    buf[used++] = 0;
    buf[used] = 0;
    return used;
}

int GetPrivateProfileSectionNamesA(char *buffer, int size, const char *file)
{
    IniFile f;
    char name[LINELEN];
    int used = 0;
    if (size > 0)
        buffer[0] = 0;
    load(file, &f);
    for (int i = 0; i < f.count; i++)
        if (section_of(f.lines[i], name, sizeof name))
            used = append(buffer, size, used, name);
    release(&f);
    return used;
}

int GetPrivateProfileSection(const char *section, char *buffer, int size, const char *file)
{
    IniFile f;
    int used = 0;
    if (size > 0)
        buffer[0] = 0;
    load(file, &f);
    int head = find_section(&f, section);
    if (head >= 0) {
        int end = section_end(&f, head);
        for (int i = head + 1; i < end; i++)
            if (f.lines[i][0] != 0 && f.lines[i][0] != ';')
                used = append(buffer, size, used, f.lines[i]);
    }
    release(&f);
    return used;
}

int GetPrivateProfileString(const char *section, const char *key, const char *def, char *buffer, int size, const char *file)
{
    IniFile f;
    char name[LINELEN];
    int used = 0;
    if (size <= 0)
        return 0;
    buffer[0] = 0;
    load(file, &f);
    if (section == NULL) {
        for (int i = 0; i < f.count; i++)
            if (section_of(f.lines[i], name, sizeof name))
                used = append(buffer, size, used, name);
    } else {
        int head = find_section(&f, section);
        if (key == NULL) {
            if (head >= 0) {
                int end = section_end(&f, head);
                for (int i = head + 1; i < end; i++)
                    if (key_of(f.lines[i], name, sizeof name))
                        used = append(buffer, size, used, name);
            }
        } else {
            int at = head >= 0 ? find_key(&f, head, key) : -1;
            const char *value = def ? def : "";
            char copy[LINELEN];
            if (at >= 0) {
                snprintf(copy, sizeof copy, "%s", strchr(f.lines[at], '=') + 1);
                trim(copy);
                value = copy;
            }
            snprintf(buffer, (size_t)size, "%s", value);
            used = (int)strlen(buffer);
        }
    }
    release(&f);
    return used;
}

/* a NULL key deletes the section, a NULL value deletes the key; nonzero on success */
long WritePrivateProfileString(const char *section, const char *key, const char *value, const char *file)
{
    IniFile f;
    char line[LINELEN];
    if (section == NULL)
        return 0;
    load(file, &f);
    int head = find_section(&f, section);
    if (key == NULL) {
        if (head >= 0) {
            int end = section_end(&f, head);
            for (int i = head; i < end; i++) {
                free(f.lines[i]);
                f.lines[i] = NULL;
            }
        }
    } else if (value == NULL) {
        int at = head >= 0 ? find_key(&f, head, key) : -1;
        if (at >= 0) {
            free(f.lines[at]);
            f.lines[at] = NULL;
        }
    } else {
        snprintf(line, sizeof line, "%s=%s", key, value);
        if (head < 0) {
            char sect[LINELEN];
            snprintf(sect, sizeof sect, "[%s]", section);
            insert_line(&f, f.count, sect);
            insert_line(&f, f.count, line);
        } else {
            int at = find_key(&f, head, key);
            if (at >= 0) {
                free(f.lines[at]);
                f.lines[at] = strdup(line);
            } else {
                /* after the section's last key, before the blank lines that close it */
                int end = section_end(&f, head);
                while (end > head + 1 && f.lines[end - 1] && f.lines[end - 1][0] == 0)
                    end--;
                insert_line(&f, end, line);
            }
        }
    }
    int ok = save(file, &f);
    release(&f);
    return ok;
}

/* replaces the section's lines with the given "key=value" text; the section is created when absent */
void WritePrivateProfileSection(const char *section, const char *text, const char *file)
{
    IniFile f;
    if (section == NULL)
        return;
    load(file, &f);
    int head = find_section(&f, section);
    if (head < 0) {
        char sect[LINELEN];
        snprintf(sect, sizeof sect, "[%s]", section);
        insert_line(&f, f.count, sect);
        head = f.count - 1;
    } else {
        int end = section_end(&f, head);
        for (int i = head + 1; i < end; i++) {
            free(f.lines[i]);
            f.lines[i] = NULL;
        }
    }
    if (text != NULL && text[0] != 0)
        insert_line(&f, section_end(&f, head), text);
    save(file, &f);
    release(&f);
}
