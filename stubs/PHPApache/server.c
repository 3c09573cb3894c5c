/* Stand-in for the bundled Apache and MySQL servers (Windows programs these machines lack).
 * The build compiles it as PHPApache\apache2\bin\Apache.exe and PHPApache\mysql5\bin\mysqld-nt.exe.
 * It serves nothing: it reads the configuration file named by "-f FILE" or "--defaults-file=FILE"
 * (backslashes read as '/'), exits non-zero when that file is missing, and otherwise says that it
 * runs with it and stays until it is killed or the program that started it ends. */
#include <stdio.h>
#include <string.h>
#include <unistd.h>

int main(int argc, char **argv)
{
    const char *conf = NULL;
    char path[4096];
    pid_t parent = getppid();
    for (int i = 1; i < argc; i++) {
        if (strcmp(argv[i], "-f") == 0 && i + 1 < argc)
            conf = argv[++i];
        else if (strncmp(argv[i], "--defaults-file=", 16) == 0)
            conf = argv[i] + 16;
    }
    if (conf == NULL) {
        fprintf(stderr, "%s: no configuration file given\n", argv[0]);
        return 2;
    }
    snprintf(path, sizeof path, "%s", conf);
    for (char *p = path; *p; p++)
        if (*p == '\\')
            *p = '/';
    FILE *f = fopen(path, "r");
    if (f == NULL) {
        fprintf(stderr, "%s: cannot read %s\n", argv[0], path);
        return 1;
    }
    fclose(f);
    printf("%s: running with %s\n", argv[0], path);
    fflush(stdout);
    while (getppid() == parent)
        sleep(1);
    return 0;
}
