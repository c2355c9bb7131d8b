/*
 * Stand-in for Windows' LogonUser (advapi32.dll) and CloseHandle (kernel32.dll), so that
 * ValidateAccount runs under Mono. It is not Windows' logon: its accounts are lines of the text
 * file named by the environment variable ADVAPI32_ACCOUNTS, one account a line:
 *     domain:username:password:token:logon types
 * the logon types being the LogonType numbers the account may use, comma-separated. The token
 * is handed back as the logon token, which Mono's WindowsIdentity reads as a Unix uid.
 */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>

/* Whether the comma-separated list of logon types holds logonType. */
static int ListsLogonType(char *logonTypes, int logonType)
{
	char *type;

	while ((type = strsep(&logonTypes, ",")) != NULL)
		if (*type != '\0' && atoi(type) == logonType)
			return 1;
	return 0;
}

int LogonUser(const char *username, const char *domain, const char *password, int logonType, int logonProvider, intptr_t *token)
{
	const char *path = getenv("ADVAPI32_ACCOUNTS");
	FILE *accounts = path != NULL ? fopen(path, "r") : NULL;
	char line[1024];
	int valid = 0;

	*token = 0;
	if (accounts == NULL)
		return 0;
	while (!valid && fgets(line, sizeof line, accounts) != NULL)
	{
		char *fields[5];
		char *rest = line;
		int count = 0;

		line[strcspn(line, "\r\n")] = '\0';
		while (count < 5 && rest != NULL)
			fields[count++] = strsep(&rest, ":");
		if (count == 5 && strcasecmp(fields[0], domain) == 0 && strcasecmp(fields[1], username) == 0
			&& strcmp(fields[2], password) == 0 && ListsLogonType(fields[4], logonType))
		{
			*token = (intptr_t)strtol(fields[3], NULL, 10);
			valid = 1;
		}
	}
	fclose(accounts);
	return valid;
}

int CloseHandle(intptr_t handle)
{
	return 1;
}
