/*
 * Stand-in for kernel32.dll's GetPrivateProfileString, which Mono lacks: both Configs reach it
 * through the dllmap in their assembly's .config file. It gives the value of the key in the
 * [section] of the ini file, section and key matched without regard to case, the value trimmed,
 * or the default where the file, section or key is missing; cut to size - 1 bytes, its length
 * returned.
 */
#include <ctype.h>
#include <stdio.h>
#include <string.h>
#include <strings.h>

static char *trim(char *text)
{
	char *end;
	while (isspace((unsigned char)*text)) text++;
	end = text + strlen(text);
	while (end > text && isspace((unsigned char)end[-1])) *--end = '\0';
	return text;
}

unsigned int GetPrivateProfileString(const char *section, const char *key, const char *defaultValue,
	char *returned, unsigned int size, const char *fileName)
{
	char path[4096], line[4096], value[4096];
	int inSection = 0;
	size_t length, i;
	FILE *file;

	snprintf(value, sizeof value, "%s", defaultValue ? defaultValue : "");
	/* The callers build the path with '\' as on Windows. */
	snprintf(path, sizeof path, "%s", fileName);
	for (i = 0; path[i]; i++)
		if (path[i] == '\\') path[i] = '/';

	file = fopen(path, "r");
	while (file && fgets(line, sizeof line, file))
	{
		char *text = trim(line), *mark;
		if (*text == '[' && (mark = strchr(text, ']')) != NULL)
		{
			*mark = '\0';
			inSection = strcasecmp(trim(text + 1), section) == 0;
		}
		else if (inSection && *text != ';' && (mark = strchr(text, '=')) != NULL)
		{
			*mark = '\0';
			if (strcasecmp(trim(text), key) == 0)
			{
				snprintf(value, sizeof value, "%s", trim(mark + 1));
				break;
			}
		}
	}
	if (file) fclose(file);

	if (size == 0) return 0;
	length = strlen(value);
	if (length > size - 1)
	{
		length = size - 1;
		/* Not in the middle of a UTF-8 character. */
		while (length > 0 && ((unsigned char)value[length] & 0xC0) == 0x80) length--;
	}
	memcpy(returned, value, length);
	returned[length] = '\0';
	return (unsigned int)length;
}
