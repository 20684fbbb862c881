/*
 * Stand-in for AudioLib.dll, the native demodulator and decoder, built with gcc into
 * libAudioLib.so. It exports the entry points that AudioLib.Decode, AudioLib.Library and
 * AudioLib.Dongle call. It does no demodulation:
 * - Decode_StartFile hands on the .wav file's data chunk 256 bytes at a time as decoded frames,
 *   through the registered callback, from its own thread, paced as the audio would play, then
 *   reports the stop with a size-0 call.
 * - The spectrum is computed from the samples being read, with Debian's single-precision FFTW
 *   (libfftw3f.so.3), as log10 magnitudes.
 * - Live start by device index runs but brings no frames: there is no radio here. It initialises
 *   PortAudio (libportaudio.so.2) when the device list is refreshed, as the program expects.
 * - No dongle is attached: its name is empty and its frequency is the last one set.
 */
#include <dlfcn.h>
#include <math.h>
#include <pthread.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>

#define FRAME_SIZE 256
#define FFT_SIZE 1024

typedef void (*DataCallback)(void *buffer, int bufferSize, float frequency, int errorCount);

static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static DataCallback callback;
static pthread_t fileThread;
static int fileThreadRunning;
static volatile int stopRequested;
static int started;
static FILE *wavFile;
static uint32_t dataRemaining;
static uint32_t sampleRate = 48000, byteRate = 96000;
static uint16_t channels = 1, bitsPerSample = 16;

static float centreFrequency;
static float autoTuneLow, autoTuneHigh;
static int trackingParams, monitorAudio, removeDC;
static uint32_t dongleFrequency;
static int biasT;

static float samples[FFT_SIZE];
static int sampleCount;

/* FFTW, loaded at run time */
typedef void *(*PlanFn)(int, float *, float (*)[2], unsigned);
typedef void (*PlanOpFn)(void *);
static void *fftw;
static PlanFn fftwPlan;
static PlanOpFn fftwExecute, fftwDestroy;

static int LoadFftw(void)
{
    if (!fftw && (fftw = dlopen("libfftw3f.so.3", RTLD_NOW)) != NULL) {
        fftwPlan = (PlanFn)dlsym(fftw, "fftwf_plan_dft_r2c_1d");
        fftwExecute = (PlanOpFn)dlsym(fftw, "fftwf_execute");
        fftwDestroy = (PlanOpFn)dlsym(fftw, "fftwf_destroy_plan");
    }
    return fftw && fftwPlan && fftwExecute && fftwDestroy;
}

static void Utf16ToUtf8(const uint16_t *in, char *out, size_t size)
{
    size_t n = 0;
    for (; *in && n + 4 < size; in++) {
        uint32_t c = *in;
        if (c >= 0xD800 && c < 0xDC00 && in[1] >= 0xDC00 && in[1] < 0xE000)
            c = 0x10000 + ((c - 0xD800) << 10) + (*++in - 0xDC00);
        if (c < 0x80) out[n++] = (char)c;
        else if (c < 0x800) { out[n++] = 0xC0 | (c >> 6); out[n++] = 0x80 | (c & 0x3F); }
        else if (c < 0x10000) { out[n++] = 0xE0 | (c >> 12); out[n++] = 0x80 | ((c >> 6) & 0x3F); out[n++] = 0x80 | (c & 0x3F); }
        else { out[n++] = 0xF0 | (c >> 18); out[n++] = 0x80 | ((c >> 12) & 0x3F); out[n++] = 0x80 | ((c >> 6) & 0x3F); out[n++] = 0x80 | (c & 0x3F); }
    }
    out[n] = 0;
}

static uint32_t Le32(const unsigned char *p) { return p[0] | p[1] << 8 | p[2] << 16 | (uint32_t)p[3] << 24; }
static uint16_t Le16(const unsigned char *p) { return (uint16_t)(p[0] | p[1] << 8); }

/* Leaves the file at the start of the data chunk; returns 0 when it is no RIFF WAVE file. */
static int OpenWav(const char *name)
{
    unsigned char header[12], chunk[8], fmt[16];
    wavFile = fopen(name, "rb");
    if (!wavFile)
        return 0;
    if (fread(header, 1, 12, wavFile) != 12 || memcmp(header, "RIFF", 4) || memcmp(header + 8, "WAVE", 4))
        goto fail;
    while (fread(chunk, 1, 8, wavFile) == 8) {
        uint32_t size = Le32(chunk + 4);
        if (!memcmp(chunk, "data", 4)) {
            dataRemaining = size;
            return 1;
        }
        if (!memcmp(chunk, "fmt ", 4) && size >= 16) {
            if (fread(fmt, 1, 16, wavFile) != 16)
                goto fail;
            channels = Le16(fmt + 2);
            sampleRate = Le32(fmt + 4);
            byteRate = Le32(fmt + 8);
            bitsPerSample = Le16(fmt + 14);
            size -= 16;
        }
        if (fseek(wavFile, size + (size & 1), SEEK_CUR))
            goto fail;
    }
fail:
    fclose(wavFile);
    wavFile = NULL;
    return 0;
}

/* Keeps the first channel of the block's samples for the spectrum. */
static void TakeSamples(const unsigned char *block, int size)
{
    int step = channels * (bitsPerSample / 8);
    if (step <= 0)
        return;
    pthread_mutex_lock(&lock);
    for (int i = 0; i + step <= size; i += step) {
        float value = bitsPerSample == 8 ? (block[i] - 128) / 128.0f : (int16_t)Le16(block + i) / 32768.0f;
        memmove(samples, samples + 1, sizeof(float) * (FFT_SIZE - 1));
        samples[FFT_SIZE - 1] = value;
        if (sampleCount < FFT_SIZE)
            sampleCount++;
    }
    pthread_mutex_unlock(&lock);
}

static void Report(void *buffer, int size, float frequency, int errorCount)
{
    pthread_mutex_lock(&lock);
    DataCallback cb = callback;
    pthread_mutex_unlock(&lock);
    if (cb)
        cb(buffer, size, frequency, errorCount);
}

static void *FileThread(void *arg)
{
    unsigned char frame[FRAME_SIZE];
    long pauseNs = byteRate ? (long)(1e9 * FRAME_SIZE / byteRate) : 0;
    struct timespec pause = { pauseNs / 1000000000L, pauseNs % 1000000000L };
    (void)arg;
    while (!stopRequested && dataRemaining >= FRAME_SIZE && fread(frame, 1, FRAME_SIZE, wavFile) == FRAME_SIZE) {
        dataRemaining -= FRAME_SIZE;
        nanosleep(&pause, NULL);
        TakeSamples(frame, FRAME_SIZE);
        Report(frame, FRAME_SIZE, centreFrequency, 0);
    }
    fclose(wavFile);
    wavFile = NULL;
    started = 0;
    Report(NULL, 0, 0.0f, 0);
    return NULL;
}

int Decode_Initialize(void) { return 1; }

int Decode_Stop(void)
{
    stopRequested = 1;
    if (fileThreadRunning && !pthread_equal(fileThread, pthread_self()))
        pthread_join(fileThread, NULL);
    fileThreadRunning = 0;
    started = 0;
    return 1;
}

int Decode_Shutdown(void) { return Decode_Stop(); }

int Decode_StartFile(const uint16_t *fileName)
{
    char name[4096];
    Decode_Stop();
    Utf16ToUtf8(fileName, name, sizeof name);
    if (!OpenWav(name))
        return 0;
    stopRequested = 0;
    sampleCount = 0;
    started = 1;
    if (pthread_create(&fileThread, NULL, FileThread, NULL)) {
        fclose(wavFile);
        wavFile = NULL;
        started = 0;
        return 0;
    }
    fileThreadRunning = 1;
    return 1;
}

int Decode_StartByIndex(int inDevice, int outDevice, int stereoIn, int isFCDongle)
{
    (void)inDevice; (void)outDevice; (void)stereoIn; (void)isFCDongle;
    Decode_Stop();
    started = 1;
    return 1;
}

int Decode_SetOnDataCallback(DataCallback func)
{
    pthread_mutex_lock(&lock);
    callback = func;
    pthread_mutex_unlock(&lock);
    return 1;
}

float Decode_GetCentreFrequency(void) { return centreFrequency; }
void Decode_SetCentreFrequency(float frequency) { centreFrequency = frequency; }
void Decode_SetAutoTuneFrequencyRange(float low, float high) { autoTuneLow = low; autoTuneHigh = high; }
void Decode_EnableMonitorAudio(int enabled) { monitorAudio = enabled; }
void Decode_RemoveDCOffset(int remove) { removeDC = remove; }
int Decode_IsStarted(void) { return started; }
int Decode_SetTrackingParams(int param) { trackingParams = param; return 1; }

int Decode_RefreshAudioDevices(void)
{
    static void *portAudio;
    if (!portAudio && (portAudio = dlopen("libportaudio.so.2", RTLD_NOW | RTLD_GLOBAL)) == NULL)
        return 0;
    int (*terminate)(void) = (int (*)(void))dlsym(portAudio, "Pa_Terminate");
    int (*initialize)(void) = (int (*)(void))dlsym(portAudio, "Pa_Initialize");
    if (!terminate || !initialize)
        return 0;
    terminate();
    return initialize() == 0;
}

/* Fills the buffer with log10 magnitudes at evenly spaced frequencies from freqStart to freqEnd.
 * The input is real, so a negative frequency shows the same magnitude as its positive twin. */
int Decode_CollectFftOutputByRange(float freqStart, float freqEnd, float *buffer, uint32_t *bufferSize)
{
    float in[FFT_SIZE];
    static float out[FFT_SIZE / 2 + 1][2];
    if (!buffer || !bufferSize || !LoadFftw())
        return 0;
    pthread_mutex_lock(&lock);
    memcpy(in, samples, sizeof in);
    pthread_mutex_unlock(&lock);
    void *plan = fftwPlan(FFT_SIZE, in, out, 1U << 6 /* FFTW_ESTIMATE */);
    if (!plan)
        return 0;
    fftwExecute(plan);
    fftwDestroy(plan);
    uint32_t count = *bufferSize;
    for (uint32_t i = 0; i < count; i++) {
        float frequency = fabsf(freqStart + (freqEnd - freqStart) * i / count);
        int bin = (int)(frequency * FFT_SIZE / (float)sampleRate + 0.5f);
        double magnitude = 0.0;
        if (bin <= FFT_SIZE / 2)
            magnitude = hypot(out[bin][0], out[bin][1]);
        buffer[i] = (float)log10(magnitude + 1e-9);
    }
    return 1;
}

uint64_t Library_GetVersion(void) { return 827; }
int Library_CheckFftwExists(void) { return LoadFftw(); }

int Dongle_GetName(char *name, int size)
{
    if (name && size > 0)
        name[0] = 0;
    return 0;
}

uint32_t Dongle_GetFrequency(void) { return dongleFrequency; }
void Dongle_SetFrequency(uint32_t frequency) { dongleFrequency = frequency; }
void Dongle_EnableBiasT(int enabled) { biasT = enabled; }
