/* Stand-in for the SDK's native core, libZendeto_Native_DataCollector.
 * Each call appends one line, its name and its arguments separated by tabs, to the file named
 * by ZENDETO_NATIVE_LOG (else standard output). A function named in ZENDETO_NATIVE_FAIL returns 1;
 * zendetoGetVrSdkType writes ZENDETO_VR_SDK and fails when it is unset; every other call returns 0. */
#include <stdarg.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <pthread.h>

static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;

static int record(const char *name, const char *format, ...) {
    const char *path = getenv("ZENDETO_NATIVE_LOG");
    const char *fail = getenv("ZENDETO_NATIVE_FAIL");
    va_list args;
    pthread_mutex_lock(&lock);
    FILE *out = path ? fopen(path, "a") : stdout;
    if (out) {
        fputs(name, out);
        va_start(args, format);
        vfprintf(out, format, args);
        va_end(args);
        fputc('\n', out);
        if (out == stdout) fflush(out); else fclose(out);
    }
    pthread_mutex_unlock(&lock);
    return fail && strcmp(fail, name) == 0 ? 1 : 0;
}

int zendetoConnect(const char *appId, const char *appSecret) {
    return record("zendetoConnect", "\t%s\t%s", appId, appSecret);
}

int zendetoSetMetric(int type, const char *path, const char *key, const char *value, char isNumeric) {
    return record("zendetoSetMetric", "\t%d\t%s\t%s\t%s\t%d", type, path, key, value, isNumeric ? 1 : 0);
}

int zendetoOnDisable(void) { return record("zendetoOnDisable", ""); }
int zendetoOnPause(void) { return record("zendetoOnPause", ""); }
int zendetoOnResume(void) { return record("zendetoOnResume", ""); }

int zendetoGetVrSdkType(char *sdkType) {
    const char *sdk = getenv("ZENDETO_VR_SDK");
    int result = record("zendetoGetVrSdkType", "\t%s", sdk ? sdk : "");
    if (!sdk) return 1;
    strncpy(sdkType, sdk, 1023);
    sdkType[1023] = '\0';
    return result;
}

int zendetoSetFramerate(int framerate) { return record("zendetoSetFramerate", "\t%d", framerate); }

int zendetoSetHeatmapData(const char *context, float lpx, float lpy, float lpz, float lrx, float lry,
        float lrz, float lrw, float gpx, float gpy, float gpz, float grx, float gry, float grz,
        float grw, float depth, float fovH, float fovV, float currentTimeInSeconds) {
    return record("zendetoSetHeatmapData", "\t%s\t%g\t%g\t%g\t%g\t%g\t%g\t%g\t%g\t%g\t%g\t%g\t%g\t%g\t%g\t%g\t%g\t%g\t%g",
        context, lpx, lpy, lpz, lrx, lry, lrz, lrw, gpx, gpy, gpz, grx, gry, grz, grw, depth, fovH, fovV,
        currentTimeInSeconds);
}

int zendetoSendCustomEvent(const char *eventName, const char *value, int type) {
    return record("zendetoSendCustomEvent", "\t%s\t%s\t%d", eventName, value, type);
}
