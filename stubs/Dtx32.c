/* Stand-in for Dentrix's Dtx32.DLL (Dentrix is not to be had here): the one function FSEAT calls.
   Reads key=value under [section] of Dentrix.ini in the current directory. */
#include <stdio.h>
#include <string.h>
#include <strings.h>

unsigned DTX_GetPrivateInfString(const char *section, const char *key, const char *def, char *ret, unsigned size)
{
    char line[512];
    const char *value = def;
    size_t sectionLen = strlen(section), keyLen = strlen(key);
    int inSection = 0;
    FILE *ini = fopen("Dentrix.ini", "r");

    while (ini && value == def && fgets(line, sizeof line, ini))
    {
        line[strcspn(line, "\r\n")] = 0;
        if (line[0] == '[')
            inSection = strncasecmp(line + 1, section, sectionLen) == 0 && strcmp(line + 1 + sectionLen, "]") == 0;
        else if (inSection && strncasecmp(line, key, keyLen) == 0 && line[keyLen] == '=')
            value = line + keyLen + 1;
    }
    snprintf(ret, size, "%s", value);
    if (ini) fclose(ini);
    return strlen(ret);
}
