/*
 * Stand-in for the two Win32 profile functions that IniFile calls through DllImport("kernel32"),
 * which Mono on Linux does not have. The build compiles it into libkernel32.so beside
 * NoteBoardLibrary.dll. It reads and writes INI files as Windows does: section and key names
 * match without regard to case, and '\' in a path is a separator.
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <ctype.h>

enum { OTHER, SECTION, KEY };

/* The path with '\' turned into '/'. */
static char *unix_path(const char *path)
{
    char *p = strdup(path), *c;
    for (c = p; *c; c++)
        if (*c == '\\')
            *c = '/';
    return p;
}

/* The whole file as a string, or NULL when it cannot be read. */
static char *read_file(const char *path)
{
    char *localPath = unix_path(path), *text = NULL;
    FILE *f = fopen(localPath, "rb");
    free(localPath);
    if (f == NULL)
        return NULL;
    fseek(f, 0, SEEK_END);
    long size = ftell(f);
    fseek(f, 0, SEEK_SET);
    text = calloc(size + 1, 1);
    if (fread(text, 1, size, f) != (size_t)size)
        text[0] = '\0';
    fclose(f);
    return text;
}

/* Cuts the next line out of *text (without its line break) and moves *text past it. */
static char *next_line(char **text)
{
    char *line = *text, *end = strchr(line, '\n');
    if (end != NULL) {
        *end = '\0';
        *text = end + 1;
    } else
        *text = line + strlen(line);
    if ((end = strchr(line, '\r')) != NULL)
        *end = '\0';
    return line;
}

static char *trim(char *s)
{
    char *end;
    while (isspace((unsigned char)*s))
        s++;
    end = s + strlen(s);
    while (end > s && isspace((unsigned char)end[-1]))
        *--end = '\0';
    return s;
}

/* Parses a copy of the line into work: a "[section]" header, a "key=value" pair or anything else. */
static int parse(const char *line, char *work, char **name, char **value)
{
    char *s, *end;
    strcpy(work, line);
    s = trim(work);
    if (*s == '[' && (end = strchr(s, ']')) != NULL) {
        *end = '\0';
        *name = trim(s + 1);
        return SECTION;
    }
    if (*s == ';' || (end = strchr(s, '=')) == NULL)
        return OTHER;
    *end = '\0';
    *name = trim(s);
    *value = trim(end + 1);
    return KEY;
}

/* Appends a name and its '\0' to a list, keeping room for the list's last '\0'. */
static int append_name(char *buffer, int size, int count, const char *name)
{
    int length = (int)strlen(name);
    if (count + length + 2 > size)
        length = size - count - 2;
    if (length < 0)
        return count;
    memcpy(buffer + count, name, length);
    buffer[count + length] = '\0';
    return count + length + 1;
}

int GetPrivateProfileString(const char *section, const char *key, const char *def, char *buffer, int size, const char *filePath)
{
    char *text = read_file(filePath), *cursor = text, *name, *value, *work;
    const char *found = def != NULL ? def : "";
    int kind, inSection = 0, count = 0;
    if (size <= 0) {
        free(text);
        return 0;
    }
    work = malloc(text != NULL ? strlen(text) + 1 : 1);
    while (cursor != NULL && *cursor) {
        kind = parse(next_line(&cursor), work, &name, &value);
        if (kind == SECTION)
            inSection = section != NULL && strcasecmp(name, section) == 0;
        if (section == NULL && kind == SECTION)
            count = append_name(buffer, size, count, name);
        else if (inSection && kind == KEY && key == NULL)
            count = append_name(buffer, size, count, name);
        else if (inSection && kind == KEY && strcasecmp(name, key) == 0) {
            found = value;
            break;
        }
    }
    if (section == NULL || key == NULL) {
        /* Names each end with '\0', and one more '\0' ends the list. */
        buffer[count < size ? count : size - 1] = '\0';
        if (count == 0 && size > 1)
            buffer[1] = '\0';
    } else {
        count = (int)strlen(found);
        if (count > size - 1)
            count = size - 1;
        memmove(buffer, found, count);
        buffer[count] = '\0';
    }
    free(work);
    free(text);
    return count;
}

/* Sets a key, deletes it (null value) or deletes the whole section (null key). */
long WritePrivateProfileString(const char *section, const char *key, const char *value, const char *filePath)
{
    char *text = read_file(filePath), *cursor = text, *line, *name, *old, *work, *out = NULL, *localPath;
    size_t outSize = 0;
    int kind, inSection = 0, sectionSeen = 0, done = key == NULL || value == NULL;
    FILE *f;
    if (section == NULL) {
        free(text);
        return 0;
    }
    FILE *mem = open_memstream(&out, &outSize);
    work = malloc(text != NULL ? strlen(text) + 1 : 1);
    while (cursor != NULL && *cursor) {
        line = next_line(&cursor);
        kind = parse(line, work, &name, &old);
        if (kind == SECTION) {
            if (inSection && !done) {
                fprintf(mem, "%s=%s\n", key, value);
                done = 1;
            }
            inSection = strcasecmp(name, section) == 0;
            sectionSeen |= inSection;
        }
        if (inSection && key == NULL)
            continue;
        if (inSection && kind == KEY && strcasecmp(name, key) == 0) {
            if (value != NULL && !done)
                fprintf(mem, "%s=%s\n", key, value);
            done = 1;
            continue;
        }
        fprintf(mem, "%s\n", line);
    }
    if (!done && !sectionSeen)
        fprintf(mem, "[%s]\n", section);
    if (!done)
        fprintf(mem, "%s=%s\n", key, value);
    fclose(mem);
    free(work);
    free(text);

    localPath = unix_path(filePath);
    f = fopen(localPath, "wb");
    free(localPath);
    if (f != NULL) {
        fwrite(out, 1, outSize, f);
        fclose(f);
    }
    free(out);
    return f != NULL;
}
