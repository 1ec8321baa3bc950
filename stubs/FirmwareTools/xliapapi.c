/*
 * Stand-in for the native XLIAPApi SDK (XLIAPApi.dll) and the CH572 device behind it, which are
 * not to be had here. Built with gcc as a shared object at the path M30_CH572 loads. The simulated
 * device keeps its firmware version in xliapapi.state beside the library; IAP mode lasts as long
 * as the process.
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <stdio.h>
#include <string.h>

#define API_RET_OK 0
#define API_RET_NO_DEVICE 1
#define API_RET_BAD_PARAM 2
#define API_RET_FILE_ERROR 3

typedef void (*ProgressCallback)(int percent);

static int in_iap_mode;

static void state_path(char *path, size_t len)
{
    Dl_info info;
    dladdr((void *)state_path, &info);
    snprintf(path, len, "%s", info.dli_fname);
    char *slash = strrchr(path, '/');
    snprintf(slash ? slash + 1 : path, len - (slash ? (size_t)(slash + 1 - path) : 0), "xliapapi.state");
}

static void read_version(char *version, size_t len)
{
    char path[4096];
    state_path(path, sizeof path);
    snprintf(version, len, "V1.0");
    FILE *f = fopen(path, "r");
    if (!f) return;
    if (fgets(version, (int)len, f)) version[strcspn(version, "\r\n")] = 0;
    fclose(f);
}

int ScanRunDevices(void) { return in_iap_mode ? 0 : 1; }

int ScanIAPDevices(void) { return in_iap_mode ? 1 : 0; }

int GetDeviceFwVersion(int idx, char *version, int version_len)
{
    if (idx != 0 || in_iap_mode) return API_RET_NO_DEVICE;
    if (!version || version_len <= 0) return API_RET_BAD_PARAM;
    read_version(version, (size_t)version_len);
    return API_RET_OK;
}

int EnterIAPMode(int idx)
{
    if (idx != 0 || in_iap_mode) return API_RET_NO_DEVICE;
    in_iap_mode = 1;
    return API_RET_OK;
}

/* Reads the whole image, reporting progress per block, and takes the version from its
 * "VERSION=" line. */
int DeviceFwUpgrade(int idx, const char *fw_file_name, ProgressCallback cb)
{
    if (idx != 0 || !in_iap_mode) return API_RET_NO_DEVICE;
    FILE *f = fopen(fw_file_name, "rb");
    if (!f) return API_RET_FILE_ERROR;
    fseek(f, 0, SEEK_END);
    long size = ftell(f);
    fseek(f, 0, SEEK_SET);

    char block[256], version[16] = "", line[256];
    long done = 0;
    size_t n;
    while ((n = fread(block, 1, sizeof block, f)) > 0) {
        done += (long)n;
        if (cb) cb((int)(done * 100 / (size > 0 ? size : 1)));
    }
    fseek(f, 0, SEEK_SET);
    while (fgets(line, sizeof line, f)) {
        if (strncmp(line, "VERSION=", 8) == 0) {
            snprintf(version, sizeof version, "%s", line + 8);
            version[strcspn(version, "\r\n")] = 0;
        }
    }
    fclose(f);
    if (!version[0]) return API_RET_FILE_ERROR;

    char path[4096];
    state_path(path, sizeof path);
    FILE *s = fopen(path, "w");
    if (!s) return API_RET_FILE_ERROR;
    fprintf(s, "%s\n", version);
    fclose(s);
    in_iap_mode = 0;
    return API_RET_OK;
}
