/* Stand-in for the Windows Kernel32.dll function CreateProcess (CreateProcessA),
 * for running the editor under Mono on Linux: it starts the program with
 * "mono <program> <args...>" in the given working folder. */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>
#include <fcntl.h>
#include <limits.h>
#include <sys/stat.h>

typedef struct {
    void *hProcess;
    void *hThread;
    uint32_t dwProcessId;
    uint32_t dwThreadId;
} PROCESS_INFORMATION;

/* Fields are never read; only the layout matters to the caller. */
typedef struct {
    uint32_t cb;
    char *lpReserved;
    char *lpDesktop;
    char *lpTitle;
    uint32_t dw[8];
    uint16_t w[2];
    void *lpReserved2;
    void *hStdInput;
    void *hStdOutput;
    void *hStdError;
} STARTUPINFO;

/* Splits s on spaces/tabs into argv (argv[0] = "mono"); returns the count. */
static int split(char *s, char **argv, int max)
{
    int n = 1;
    char *tok = strtok(s, " \t");
    while (tok != NULL && n < max - 1) {
        argv[n++] = tok;
        tok = strtok(NULL, " \t");
    }
    argv[n] = NULL;
    return n;
}

int CreateProcess(const char *lpApplicationName, char *lpCommandLine,
                  void *lpProcessAttributes, void *lpThreadAttributes,
                  int bInheritHandles, int dwCreationFlags,
                  void *lpEnvironment, const char *lpCurrentDirectory,
                  STARTUPINFO *lpStartupInfo,
                  PROCESS_INFORMATION *lpProcessInformation)
{
    char dir[PATH_MAX], path[PATH_MAX];
    char *cmd, *argv[256];
    struct stat st;
    int argc, n;
    pid_t pid;

    (void)lpProcessAttributes; (void)lpThreadAttributes; (void)bInheritHandles;
    (void)dwCreationFlags; (void)lpEnvironment; (void)lpStartupInfo;

    /* Working folder */
    if (lpCurrentDirectory != NULL && lpCurrentDirectory[0] != '\0') {
        strncpy(dir, lpCurrentDirectory, sizeof(dir) - 1);
        dir[sizeof(dir) - 1] = '\0';
    } else if (getcwd(dir, sizeof(dir)) == NULL) {
        return 0;
    }

    /* Program and arguments */
    cmd = strdup(lpCommandLine != NULL ? lpCommandLine : "");
    if (cmd == NULL)
        return 0;
    argv[0] = "mono";
    argc = split(cmd, argv, 256);
    if (lpApplicationName != NULL && lpApplicationName[0] != '\0') {
        /* As on Windows, the command line then starts with argv[0]: replace it */
        if (argc < 2) {
            argv[2] = NULL;
            argc = 2;
        }
        argv[1] = (char *)lpApplicationName;
    }
    if (argc < 2) {
        free(cmd);
        return 0;
    }

    /* The program must exist (relative names are taken in the working folder) */
    if (argv[1][0] == '/')
        n = snprintf(path, sizeof(path), "%s", argv[1]);
    else
        n = snprintf(path, sizeof(path), "%s/%s", dir, argv[1]);
    if (n < 0 || n >= (int)sizeof(path) || stat(path, &st) != 0 || !S_ISREG(st.st_mode)) {
        free(cmd);
        return 0;
    }

    pid = fork();
    if (pid < 0) {
        free(cmd);
        return 0;
    }
    if (pid == 0) {
        /* Child: no stdin, run in the working folder */
        int fd = open("/dev/null", O_RDONLY);
        if (fd >= 0) {
            dup2(fd, 0);
            if (fd != 0)
                close(fd);
        }
        if (chdir(dir) != 0)
            _exit(127);
        execvp("mono", argv);
        _exit(127);
    }
    free(cmd);

    if (lpProcessInformation != NULL) {
        lpProcessInformation->hProcess = (void *)(intptr_t)pid;
        lpProcessInformation->hThread = NULL;
        lpProcessInformation->dwProcessId = (uint32_t)pid;
        lpProcessInformation->dwThreadId = 0;
    }
    return 1;
}

int CreateProcessA(const char *lpApplicationName, char *lpCommandLine,
                   void *lpProcessAttributes, void *lpThreadAttributes,
                   int bInheritHandles, int dwCreationFlags,
                   void *lpEnvironment, const char *lpCurrentDirectory,
                   STARTUPINFO *lpStartupInfo,
                   PROCESS_INFORMATION *lpProcessInformation)
{
    return CreateProcess(lpApplicationName, lpCommandLine, lpProcessAttributes,
                         lpThreadAttributes, bInheritHandles, dwCreationFlags,
                         lpEnvironment, lpCurrentDirectory, lpStartupInfo,
                         lpProcessInformation);
}
