/*
 * Stand-in for the JalriTia board SDK (its XMSL media layer and its Liberatus board layer), the
 * native library "libJalriTia.so" that ValvoRo's NativeMethods import. Built by
 * 020_ValvoRo/ValvoRo.csproj with gcc and copied beside the assemblies that use ValvoRo.
 *
 * It plays one board with four HDMI video outputs (a monitor on the first), five audio outputs
 * (the four HDMI ones and an analog one), one analog audio input and two thermometers. Written from
 * ValvoRo's callers only: it keeps what is set (sessions, modules and their parameters, links,
 * volumes, board settings) and returns it. Started sources produce frames at their frame rate,
 * links carry them to their destinations, drawing modules draw into a real ARGB frame that
 * Xmsl_WriteNextFrameToImageFile writes as a PNG file, and the session callback gets
 * XmslEvent_FirstFrameReady when frames first reach a destination port. A file read without loop
 * stops at the end of its duration (that of an MP4 movie header) with XmslEvent_StoppedOnEos.
 * Preview frames are written as PNG or JPEG (libjpeg). Loads and temperatures follow the running
 * modules. JalriTiaStandIn_PressButton, which the SDK does not have, stands for a press of a
 * front-panel button.
 */
#include <errno.h>
#include <pthread.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>
#include <unistd.h>
#include <zlib.h>
#include <jpeglib.h>

#define EXPORT __attribute__((visibility("default")))

/* ---- Return codes (LowLevelReturnCode, LStatus) ---------------------------------------------- */

typedef uint32_t XRC;
enum {
    XOK = 0, XFAIL = 1, XBAD_PARAM = 2, XNOT_SUPPORTED = 3, XINVALID_OPERATION = 5,
    XNOT_ENOUGH_MEMORY = 7, XINPUT_PORT_NA = 12, XOUTPUT_PORT_NA = 13, XDEVICE_NOT_PRESENT = 16,
    XMODULES_NOT_SAME_SESSION = 18, XNO_VIDEO_SIGNAL = 19, XINVALID_FILE_PATH = 20,
    XMODULE_INVALID = 21, XENUMERATION_ENDED = 22, XINVALID_FILE_FORMAT = 24,
    XINVALID_MODULE_CONNECTION = 28, XINVALID_MODULE_STATE = 32
};
typedef int32_t LSTATUS;
enum { LS_INVALID_PARAM = -2, LS_FAIL = -1, LS_OK = 0 };

/* ---- Structures, laid out as ValvoRo's NativeMethods marshals them ------------------------------ */

typedef int32_t BOOL32;
typedef struct { uint16_t build; uint8_t minor; uint8_t major; } Version;
typedef struct { int32_t x, y; } Pos;
typedef struct { uint32_t w, h; } Size;
typedef struct { Pos pos; Size size; } Rect;
typedef struct { uint8_t b, g, r, a; } Argb;
typedef struct { uint32_t num, den; } FrameRate;
typedef struct { Size size; FrameRate rate; BOOL32 interlaced; } VideoMode;
typedef struct {
    VideoMode mode;
    uint32_t pixelClock, hFront, hBack, hSync, vFront, vBack, vSync;
    BOOL32 hPolarity, vPolarity;
} VideoParameters;
typedef struct { uint32_t sampleRate, sampleSize, channels; BOOL32 isPcm; } AudioParameters;
typedef struct { int32_t type; void *priv; } ModuleHdr;
typedef struct { ModuleHdr hdr; Size size; FrameRate rate; } DrawingParam;
typedef struct { ModuleHdr hdr; Size size; int32_t pixFmt; FrameRate rate; Argb bkColor; } CompositorParam;
typedef struct {
    ModuleHdr hdr; uint32_t port; BOOL32 forceVideoParams; VideoParameters videoParams;
    int32_t inPixFmt, outPixFmt; BOOL32 fullRgb;
} DisplayParam;
typedef struct { ModuleHdr hdr; uint32_t port; } AudioPortParam;   /* playback, and capture's head */
typedef struct { ModuleHdr hdr; uint32_t port; int32_t format; } AudioCaptureParam;
typedef struct { ModuleHdr hdr; char path[512]; BOOL32 loop; } ReadFileParam;
typedef struct { ModuleHdr hdr; Size size; int32_t pixFmtAndColorSpace; FrameRate rate; } ExternalParam;
typedef struct { ModuleHdr hdr; FrameRate rate; } XDisplayParam;
typedef struct { int32_t subDeviceType; uint32_t id; char name[16]; } ThermometerInfo;
typedef struct {
    uint16_t deviceId, vendorId; uint32_t subSystemId, asicRev, pcbRev;
    char productName[64], serialNumber[64], pcbNumber[64], firmwareVersion[64];
    BOOL32 sysProcOnBoard, sysProcOnPrimaryBus, extProcAvailable;
    uint32_t localMemorySize, systemMemorySize, maxApertureSize, chipCount, chipIndex;
    char pinsReleaseDate[12];
    uint32_t vinCount, vinPassthroughCount, voutCount, onBoardVoutCount, ainCount, aoutCount;
    uint32_t thermometerCount;
    ThermometerInfo thermo[8];
} DeviceInfo;
typedef struct { uint32_t vpe, vpc, ce, vc, gpu; } EngineLoad;
typedef struct { int32_t type; int32_t audioIoType; int32_t supportedFormats; } IoInfo;
typedef struct { int32_t voutType; uint32_t voutIndex; } VoutId;
typedef struct { uint32_t vinIndex; VoutId vout; } VinPassthroughInfo;
typedef struct {
    BOOL32 connected; uint32_t edidSize; BOOL32 edidOverrideSupported; uint32_t edidOverrideSize;
    uint32_t flags;
} MonitorInfoEx;
typedef struct {
    uint32_t minVolume, maxVolume, curVolume; BOOL32 muted;
    int32_t minGainDb, maxGainDb, curGainDb;       /* hundredths of a dB */
} AudioVolumeInfo;
typedef struct { uint64_t timeUsec, bufferCount, byteCount; } ModuleStats;
typedef struct {
    int32_t activeParams; BOOL32 present; VideoMode mode; int32_t pixFmt; BOOL32 encrypted;
    BOOL32 lowLatency;
} VideoContentInfo;
typedef struct {
    int32_t activeParams; BOOL32 present; AudioParameters params; int32_t aacProfile;
    BOOL32 encrypted;
} AudioContentInfo;
typedef struct { uint64_t module; uint32_t inputIndex; uint64_t timestampUsec; } FirstFrameReadyEvent;
typedef struct {
    uint32_t size; uint16_t devId, vendorId; uint32_t subSystemId, asicRev, pcbRev;
    char productName[64], serialNumber[64], pcbNumber[64], firmwareVersion[64];
    uint32_t flags, localMemorySize, systemMemorySize, maxApertureSize;
    uint64_t memAddress, regAddress;
    uint32_t busNumber, deviceNumber, functionNumber, slotNumber, chipCount, chipIndex;
    uint32_t pinsReleaseDate; uint16_t pcieLinkWidth, pcieLinkSpeed;
    uint32_t encoderLimit, decoderLimit;
} BoardInfo;
typedef struct {
    uint32_t size; int32_t type; uint8_t name[64];
    uint32_t usage, feature, videoIn, videoOut, audioIn, audioOut, fpgaPort;
} ConnectorInfo;
typedef struct { uint64_t size, allocated, largestFree; } HeapUsage;
typedef struct { HeapUsage reserved, low, high, virt; } LocalMemoryInfo;
typedef struct {
    int32_t type; uint32_t activeStreamCnt;
    float eeUsage[8], tedfUsage[2], peUsage[2], procUsage[8];
    uint32_t waitReleaseCnt, redoCnt, streamCnt[128];
} H264GlobalInfo;

typedef void (*EventCb)(void *session, int32_t eventId, void *eventData, void *userData);

/* ---- Enumerations used ---------------------------------------------------------------------------- */

enum ModuleType {
    M_CAPTURE = 0, M_NET_CLIENT = 1, M_READ_FILE = 2, M_DRAWING = 3, M_DISPLAY = 4, M_NET_SERVER = 5,
    M_WRITE_FILE = 6, M_EXTERNAL = 7, M_COMPOSITOR = 8, M_SRC_EXTERNAL = 9, M_AUDIO_CAPTURE = 10,
    M_AUDIO_PLAYBACK = 11, M_XWINDOW = 12, M_XDISPLAY = 13
};
enum { MEDIA_AUDIO = 0, MEDIA_VIDEO = 1 };
enum { PIXFMT_YUV420_8 = 0, PIXFMT_ARGB_8 = 6 };
enum { EVENT_STOPPED_ON_EOS = 1, EVENT_BUTTON_STATE_CHANGED = 11, EVENT_FIRST_FRAME_READY = 22 };
enum { SCALE_NO_SC_CORNER = 0, SCALE_NO_SC_CENTER = 1, SCALE_FIT = 2, SCALE_FILL = 3, SCALE_LETTERBOX = 4 };
enum { IMGFMT_PNG = 0, IMGFMT_JPEG = 1 };
enum { CALL_GET_WOL = 25, CALL_SET_WOL = 26, CALL_GET_PWR_BUTTON = 27, CALL_SET_PWR_BUTTON = 28,
       CALL_GET_AUTO_RESTART = 29, CALL_SET_AUTO_RESTART = 30 };
enum { AUDIO_16BIT_STEREO_32000 = 4, AUDIO_16BIT_STEREO_44100 = 8, AUDIO_16BIT_STEREO_48000 = 16 };

/* ---- The board ------------------------------------------------------------------------------------ */

#define VOUT_COUNT 4
#define AIN_COUNT 1
#define AOUT_COUNT 5
#define MAX_LINKS_PER_MODULE 64
#define FULL_LOAD_PIXEL_RATE (3840.0 * 2160.0 * 60.0)   /* what one engine handles at 100 % */
#define LOCAL_HEAP_SIZE (1024ull * 1024 * 1024)

typedef struct {
    int loaded;
    uint32_t volume[2][AOUT_COUNT];         /* [0] outputs, [1] inputs */
    int muted[2][AOUT_COUNT];
    void *display[VOUT_COUNT];              /* the display module driving each output */
    Size screen[4][4];                      /* X window screens */
    int wakeOnLan, powerButton, autoRestart;
    uint32_t logLevel; int logToConsole;
} Board;

static Board board = {
    .volume = { { 50, 50, 50, 50, 50 }, { 50 } },
    .screen = { [0][0] = { 1920, 1080 } },
    .powerButton = 1,
};

static const char *ProductName = "JalriTia stand-in board";
static const char *SerialNumber = "STANDIN-0001";
static const char *FirmwareVersion = "1.101.0";
static const uint32_t MaxVolume = 100;
static const int32_t MinGainDb = -6000, MaxGainDb = 1200;

/* Video modes of the monitor on output 0: 1080p60 first (preferred), then 720p60 and 2160p30. */
static const VideoParameters MonitorModes[] = {
    { { { 1920, 1080 }, { 60, 1 }, 0 }, 148500, 88, 148, 44, 4, 36, 5, 1, 1 },
    { { { 1280, 720 }, { 60, 1 }, 0 }, 74250, 110, 220, 40, 5, 20, 5, 1, 1 },
    { { { 3840, 2160 }, { 30, 1 }, 0 }, 297000, 176, 296, 88, 8, 72, 10, 1, 1 },
};
#define MONITOR_MODE_COUNT (sizeof(MonitorModes) / sizeof(MonitorModes[0]))

/* ---- Sessions, modules, links --------------------------------------------------------------------- */

typedef struct Session {
    struct Session *next;
    uint32_t device;
    EventCb callback;
    void *userData;
} Session;

typedef struct Module {
    struct Module *next;
    Session *session;
    int type;
    union { ModuleHdr hdr; DrawingParam drawing; CompositorParam compositor; DisplayParam display;
            AudioPortParam audio; AudioCaptureParam capture; ReadFileParam readFile;
            ExternalParam external; XDisplayParam xdisplay; } p;
    int started, paused, exSet, histogramOn;
    uint64_t runUsec, runStart;             /* running time before the current run, its start */
    uint32_t *canvas, *frame;               /* drawing: what is drawn, what was flushed */
    uint64_t durationUsec;                  /* file read: its length, 0 when unknown (no end) */
    uint64_t flushCount;
    int visiting;
} Module;

typedef struct Link {
    struct Link *next;
    Module *src, *dst;
    uint32_t port;
    int media;
    uint64_t baseFrames;                    /* source frames already out when connected */
    int firstFrameSent;
} Link;

static pthread_mutex_t lock;
static pthread_once_t lockOnce = PTHREAD_ONCE_INIT;
static Session *sessions;
static Module *modules;
static Link *links;

static void InitLock(void)
{
    pthread_mutexattr_t attr;
    pthread_mutexattr_init(&attr);
    pthread_mutexattr_settype(&attr, PTHREAD_MUTEX_RECURSIVE);
    pthread_mutex_init(&lock, &attr);
}

static void Enter(void) { pthread_once(&lockOnce, InitLock); pthread_mutex_lock(&lock); }

static XRC Leave(XRC rc, const char *call)
{
    if (rc != XOK && board.logToConsole && board.logLevel >= 1)
        fprintf(stderr, "[JalriTia stand-in] %s returns %u\n", call, rc);
    pthread_mutex_unlock(&lock);
    return rc;
}

static uint64_t NowUsec(void)
{
    struct timespec ts;
    clock_gettime(CLOCK_MONOTONIC, &ts);
    return (uint64_t)ts.tv_sec * 1000000u + (uint64_t)ts.tv_nsec / 1000u;
}

static Session *FindSession(void *h)
{
    for (Session *s = sessions; s; s = s->next) if (s == h) return s;
    return NULL;
}

static Module *FindModule(void *h)
{
    for (Module *m = modules; m; m = m->next) if (m == h) return m;
    return NULL;
}

static Link *FindLink(void *h)
{
    for (Link *l = links; l; l = l->next) if (l == h) return l;
    return NULL;
}

static int IsSource(int type)
{
    return type == M_CAPTURE || type == M_NET_CLIENT || type == M_READ_FILE || type == M_DRAWING ||
           type == M_SRC_EXTERNAL || type == M_AUDIO_CAPTURE || type == M_XDISPLAY;
}

static int HasVideo(int type) { return type != M_AUDIO_CAPTURE && type != M_AUDIO_PLAYBACK; }

static int HasAudio(int type)
{
    return type == M_NET_CLIENT || type == M_READ_FILE || type == M_AUDIO_CAPTURE || type == M_AUDIO_PLAYBACK ||
           type == M_NET_SERVER || type == M_WRITE_FILE;
}

/* A link's source must give media out: sources, the compositor, and a display (loopback). */
static int CanBeLinkSource(int type) { return IsSource(type) || type == M_COMPOSITOR || type == M_DISPLAY; }

static int CanBeLinkDestination(int type) { return !IsSource(type); }

/* Video frame size, rate and pixel format a module gives out. */
static void VideoFormat(Module *m, Size *size, FrameRate *rate, int32_t *pixFmt)
{
    static const Size Hd = { 1920, 1080 };
    static const FrameRate Rate30 = { 30, 1 };
    *pixFmt = PIXFMT_YUV420_8;
    switch (m->type) {
    case M_DRAWING: *size = m->p.drawing.size; *rate = m->p.drawing.rate; *pixFmt = PIXFMT_ARGB_8; break;
    case M_COMPOSITOR: *size = m->p.compositor.size; *rate = m->p.compositor.rate; *pixFmt = m->p.compositor.pixFmt; break;
    case M_XDISPLAY: *size = board.screen[0][0]; *rate = m->p.xdisplay.rate; *pixFmt = PIXFMT_ARGB_8; break;
    case M_DISPLAY: {
        const VideoParameters *v = m->p.display.forceVideoParams ? &m->p.display.videoParams : &MonitorModes[0];
        *size = v->mode.size; *rate = v->mode.rate; *pixFmt = m->p.display.inPixFmt;
        break;
    }
    case M_EXTERNAL:
        if (m->p.external.size.w && m->p.external.rate.den) {
            *size = m->p.external.size; *rate = m->p.external.rate; *pixFmt = m->p.external.pixFmtAndColorSpace & 0xFFFF;
            break;
        }
        for (Link *l = links; l; l = l->next)
            if (l->dst == m && l->media == MEDIA_VIDEO) { VideoFormat(l->src, size, rate, pixFmt); return; }
        *size = Hd; *rate = Rate30;
        break;
    default: *size = Hd; *rate = Rate30; break;   /* decoded streams and files */
    }
}

static uint64_t RunningUsec(Module *m)
{
    return m->runUsec + (m->started && !m->paused ? NowUsec() - m->runStart : 0);
}

static uint64_t FramesIn(Module *m, int media);
static void StartClock(void);

/* Frames (video) or 20 ms buffers (audio) a module has given out. */
static uint64_t FramesOut(Module *m, int media)
{
    if (m->visiting) return 0;      /* a loop of links, such as a display looped back */
    if (IsSource(m->type)) {
        if (!m->started || (media == MEDIA_VIDEO ? !HasVideo(m->type) : !HasAudio(m->type))) return 0;
        uint64_t usec = RunningUsec(m);
        if (media == MEDIA_AUDIO) return 1 + usec / 20000;
        Size size; FrameRate rate; int32_t pixFmt;
        VideoFormat(m, &size, &rate, &pixFmt);
        return 1 + (rate.den ? usec * rate.num / rate.den / 1000000u : 0);
    }
    m->visiting = 1;
    uint64_t frames = FramesIn(m, media);
    m->visiting = 0;
    return frames;
}

static uint64_t FramesIn(Module *m, int media)
{
    uint64_t frames = 0;
    for (Link *l = links; l; l = l->next)
        if (l->dst == m && l->media == media) {
            uint64_t out = FramesOut(l->src, media);
            frames += out > l->baseFrames ? out - l->baseFrames : 0;
        }
    return frames;
}

static void FillStats(Module *m, int media, ModuleStats *stats)
{
    stats->timeUsec = NowUsec();
    stats->bufferCount = IsSource(m->type) ? FramesOut(m, media) : FramesIn(m, media);
    if (media == MEDIA_VIDEO) {
        Size size; FrameRate rate; int32_t pixFmt;
        VideoFormat(m, &size, &rate, &pixFmt);
        stats->byteCount = stats->bufferCount * size.w * size.h * (pixFmt == PIXFMT_ARGB_8 ? 4 : 3) / (pixFmt == PIXFMT_ARGB_8 ? 1 : 2);
    } else {
        stats->byteCount = stats->bufferCount * 48000 / 50 * 4;
    }
}

/* Tells the session of each destination that frames reached one of its ports for the first time. */
static void SendFirstFrameEvents(void)
{
    for (Link *l = links; l; l = l->next) {
        if (l->firstFrameSent || l->media != MEDIA_VIDEO || FramesOut(l->src, MEDIA_VIDEO) <= l->baseFrames)
            continue;
        l->firstFrameSent = 1;
        Session *s = l->dst->session;
        if (s->callback) {
            FirstFrameReadyEvent e = { (uint64_t)(uintptr_t)l->dst, l->port, NowUsec() };
            s->callback(s, EVENT_FIRST_FRAME_READY, &e, s->userData);
        }
    }
}

static void UnlinkModule(Module *m)
{
    for (Link **pl = &links; *pl;) {
        Link *l = *pl;
        if (l->src == m || l->dst == m) { *pl = l->next; free(l); } else pl = &l->next;
    }
}

static void FreeModule(Module *m)
{
    UnlinkModule(m);
    for (Module **pm = &modules; *pm; pm = &(*pm)->next)
        if (*pm == m) { *pm = m->next; break; }
    for (int i = 0; i < VOUT_COUNT; i++) if (board.display[i] == m) board.display[i] = NULL;
    free(m->canvas);
    free(m->frame);
    free(m);
}

/* Pixel rate of the running sources of the given types, as a share of one engine. */
static double SourceLoad(int (*match)(int type))
{
    double rate = 0;
    for (Module *m = modules; m; m = m->next) {
        if (!IsSource(m->type) || !m->started || m->paused || !HasVideo(m->type) || !match(m->type)) continue;
        Size size; FrameRate fr; int32_t pixFmt;
        VideoFormat(m, &size, &fr, &pixFmt);
        rate += fr.den ? (double)size.w * size.h * fr.num / fr.den : 0;
    }
    return rate / FULL_LOAD_PIXEL_RATE;
}

static int IsDecoder(int type) { return type == M_NET_CLIENT || type == M_READ_FILE; }
static int IsDrawing(int type) { return type == M_DRAWING; }

/* Scaling and composing: the frames carried by connected video links into compositors and displays. */
static double LinkLoad(void)
{
    double rate = 0;
    for (Link *l = links; l; l = l->next) {
        if (l->media != MEDIA_VIDEO || !IsSource(l->src->type) || !l->src->started || l->src->paused) continue;
        Size size; FrameRate fr; int32_t pixFmt;
        VideoFormat(l->src, &size, &fr, &pixFmt);
        rate += fr.den ? (double)size.w * size.h * fr.num / fr.den : 0;
    }
    return rate / FULL_LOAD_PIXEL_RATE;
}

static uint32_t Percent(double share) { return (uint32_t)(share * 100.0 + 0.5); }

/* ---- Library, devices, sessions ------------------------------------------------------------------ */

EXPORT Version Xmsl_GetVersion(void) { Version v = { 0, 101, 1 }; return v; }

EXPORT XRC Xmsl_SetMsgLogOptions(uint32_t level, BOOL32 toConsole)
{
    Enter();
    board.logLevel = level;
    board.logToConsole = toConsole != 0;
    return Leave(XOK, __func__);
}

EXPORT uint64_t Xmsl_GetMonotonicTimeUsec(void) { return NowUsec(); }

EXPORT uint32_t Xmsl_GetDeviceCount(void) { return 1; }

EXPORT XRC Xmsl_GetDeviceInfo(uint32_t device, DeviceInfo *info)
{
    if (device >= Xmsl_GetDeviceCount()) return XDEVICE_NOT_PRESENT;
    if (!info) return XBAD_PARAM;
    memset(info, 0, sizeof(*info));
    info->deviceId = 0x5632; info->vendorId = 0x4A54; info->subSystemId = 0x00010001;
    info->asicRev = 2; info->pcbRev = 1;
    snprintf(info->productName, sizeof(info->productName), "%s", ProductName);
    snprintf(info->serialNumber, sizeof(info->serialNumber), "%s", SerialNumber);
    snprintf(info->pcbNumber, sizeof(info->pcbNumber), "PCB-%u", info->pcbRev);
    snprintf(info->firmwareVersion, sizeof(info->firmwareVersion), "%s", FirmwareVersion);
    info->sysProcOnBoard = 1;
    info->localMemorySize = (uint32_t)(2 * LOCAL_HEAP_SIZE / (1024 * 1024));
    info->systemMemorySize = 4096; info->maxApertureSize = 256; info->chipCount = 1;
    snprintf(info->pinsReleaseDate, sizeof(info->pinsReleaseDate), "2019-10-05");
    info->voutCount = VOUT_COUNT; info->onBoardVoutCount = VOUT_COUNT;
    info->ainCount = AIN_COUNT; info->aoutCount = AOUT_COUNT;
    info->thermometerCount = 2;
    info->thermo[0] = (ThermometerInfo){ 1, 0, "SoC" };
    info->thermo[1] = (ThermometerInfo){ 2, 1, "FPGA" };
    return XOK;
}

/* Tenths of a degree: idle heat plus what the running engines add. */
EXPORT XRC Xmsl_GetDeviceTemperature(uint32_t device, uint32_t thermometer, uint32_t *temperature)
{
    if (device >= Xmsl_GetDeviceCount()) return XDEVICE_NOT_PRESENT;
    if (thermometer > 1 || !temperature) return XBAD_PARAM;
    Enter();
    if (thermometer == 0)
        *temperature = 420 + Percent(SourceLoad(IsDecoder)) * 2 + Percent(LinkLoad());
    else
        *temperature = 380 + Percent(SourceLoad(IsDrawing));
    return Leave(XOK, __func__);
}

EXPORT XRC Xmsl_CreateSession(void **session, uint32_t device, EventCb callback, void *userData)
{
    if (!session) return XBAD_PARAM;
    if (device >= Xmsl_GetDeviceCount()) return XDEVICE_NOT_PRESENT;
    Session *s = calloc(1, sizeof(Session));
    if (!s) return XNOT_ENOUGH_MEMORY;
    static pthread_once_t clockOnce = PTHREAD_ONCE_INIT;
    pthread_once(&clockOnce, StartClock);
    Enter();
    s->device = device; s->callback = callback; s->userData = userData;
    s->next = sessions; sessions = s;
    *session = s;
    return Leave(XOK, __func__);
}

EXPORT XRC Xmsl_DestroySession(void *h)
{
    Enter();
    Session *s = FindSession(h);
    if (!s) return Leave(XBAD_PARAM, __func__);
    for (Module *m = modules, *next; m; m = next) { next = m->next; if (m->session == s) FreeModule(m); }
    for (Session **ps = &sessions; *ps; ps = &(*ps)->next) if (*ps == s) { *ps = s->next; break; }
    free(s);
    return Leave(XOK, __func__);
}

EXPORT XRC Xmsl_GetRunningEngineLoad(void *h, EngineLoad *load)
{
    Enter();
    if (!FindSession(h) || !load) return Leave(XBAD_PARAM, __func__);
    memset(load, 0, sizeof(*load));
    load->vpe = Percent(SourceLoad(IsDecoder));
    load->vpc = Percent(LinkLoad());
    load->gpu = Percent(SourceLoad(IsDrawing));
    return Leave(XOK, __func__);
}

EXPORT XRC Xmsl_GetIoInfo(void *h, uint32_t port, IoInfo *info)
{
    Enter();
    if (!FindSession(h) || !info) return Leave(XBAD_PARAM, __func__);
    int input = info->type == 0;
    if (port >= (input ? AIN_COUNT : AOUT_COUNT)) return Leave(input ? XINPUT_PORT_NA : XOUTPUT_PORT_NA, __func__);
    int analog = input || port >= VOUT_COUNT;
    info->audioIoType = analog ? 1 : 0;
    info->supportedFormats = AUDIO_16BIT_STEREO_48000 | (analog ? AUDIO_16BIT_STEREO_44100 | AUDIO_16BIT_STEREO_32000 : 0);
    return Leave(XOK, __func__);
}

EXPORT XRC Xmsl_GetVinPassthroughInfo(void *h, uint32_t index, VinPassthroughInfo *info)
{
    Enter();
    /* The board has no video input, so nothing passes through. */
    return Leave(!FindSession(h) || !info ? XBAD_PARAM : XINPUT_PORT_NA, __func__);
}

/* EDID 1.3 base block of the monitor on output 0, modes as MonitorModes. */
static void MonitorEdid(uint8_t edid[128])
{
    static const uint8_t header[] = { 0, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0 };
    memset(edid, 0, 128);
    memcpy(edid, header, 8);
    edid[8] = ((('J' - '@') << 2) | (('T' - '@') >> 3)); edid[9] = ((('T' - '@') & 7) << 5) | ('S' - '@');
    edid[10] = 0x01; edid[11] = 0x00;                    /* product code */
    edid[12] = 1;                                        /* serial number */
    edid[16] = 40; edid[17] = 2019 - 1990;               /* week, year */
    edid[18] = 1; edid[19] = 3;                          /* EDID 1.3 */
    edid[20] = 0x80; edid[21] = 53; edid[22] = 30; edid[23] = 120; edid[24] = 0x0A;
    static const uint8_t chroma[] = { 0xEE, 0x91, 0xA3, 0x54, 0x4C, 0x99, 0x26, 0x0F, 0x50, 0x54 };
    memcpy(edid + 25, chroma, sizeof(chroma));
    edid[35] = 0x21; edid[36] = 0x08; edid[37] = 0x00;   /* established timings */
    for (int i = 38; i < 54; i++) edid[i] = 1;           /* no standard timings */
    edid[38] = 0x81; edid[39] = 0xC0;                    /* 1280x720@60 */
    /* Detailed timing: 1920x1080@60. */
    const VideoParameters *v = &MonitorModes[0];
    uint32_t hBlank = v->hFront + v->hSync + v->hBack, vBlank = v->vFront + v->vSync + v->vBack;
    uint8_t *d = edid + 54;
    d[0] = (v->pixelClock / 10) & 0xFF; d[1] = (v->pixelClock / 10) >> 8;
    d[2] = v->mode.size.w & 0xFF; d[3] = hBlank & 0xFF; d[4] = ((v->mode.size.w >> 8) << 4) | (hBlank >> 8);
    d[5] = v->mode.size.h & 0xFF; d[6] = vBlank & 0xFF; d[7] = ((v->mode.size.h >> 8) << 4) | (vBlank >> 8);
    d[8] = v->hFront; d[9] = v->hSync; d[10] = (v->vFront << 4) | v->vSync;
    d[12] = 0x13; d[13] = 0x2B; d[14] = 0x21; d[17] = 0x1E;
    /* Monitor name and range limits. */
    d = edid + 72; d[3] = 0xFC; memcpy(d + 5, "STANDIN MON\n ", 13);
    d = edid + 90; d[3] = 0xFD; d[5] = 24; d[6] = 75; d[7] = 15; d[8] = 135; d[9] = 30; d[10] = 0; d[11] = 0x0A;
    memset(d + 12, ' ', 6);
    d = edid + 108; d[3] = 0xFF; memcpy(d + 5, "0000000001\n  ", 13);
    uint8_t sum = 0;
    for (int i = 0; i < 127; i++) sum += edid[i];
    edid[127] = (uint8_t)(0x100 - sum);
}

EXPORT XRC Xmsl_GetMonitorInfoEx(void *h, VoutId *vout, MonitorInfoEx *info)
{
    Enter();
    if (!FindSession(h) || !vout || !info) return Leave(XBAD_PARAM, __func__);
    if (vout->voutIndex >= VOUT_COUNT) return Leave(XOUTPUT_PORT_NA, __func__);
    memset(info, 0, sizeof(*info));
    info->connected = vout->voutIndex == 0;
    info->edidSize = info->connected ? 128 : 0;
    info->flags = info->connected ? 1 : 0;              /* HDCP monitor */
    return Leave(XOK, __func__);
}

EXPORT XRC Xmsl_GetMonitorEdid(void *h, VoutId *vout, BOOL32 edidOverride, uint32_t size, uint8_t *edid)
{
    Enter();
    if (!FindSession(h) || !vout || (size && !edid)) return Leave(XBAD_PARAM, __func__);
    if (vout->voutIndex >= VOUT_COUNT) return Leave(XOUTPUT_PORT_NA, __func__);
    if (vout->voutIndex != 0) return Leave(XDEVICE_NOT_PRESENT, __func__);
    if (edidOverride) return Leave(XNOT_SUPPORTED, __func__);
    if (size < 128) return Leave(XBAD_PARAM, __func__);
    MonitorEdid(edid);
    return Leave(XOK, __func__);
}

static XRC AudioPort(void *h, BOOL32 input, uint32_t port)
{
    if (!FindSession(h)) return XBAD_PARAM;
    if (port >= (input ? AIN_COUNT : AOUT_COUNT)) return input ? XINPUT_PORT_NA : XOUTPUT_PORT_NA;
    return XOK;
}

EXPORT XRC Xmsl_GetAudioVolume(void *h, BOOL32 input, uint32_t port, AudioVolumeInfo *info)
{
    Enter();
    XRC rc = info ? AudioPort(h, input, port) : XBAD_PARAM;
    if (rc != XOK) return Leave(rc, __func__);
    uint32_t volume = board.volume[input != 0][port];
    info->minVolume = 0; info->maxVolume = MaxVolume; info->curVolume = volume;
    info->muted = board.muted[input != 0][port];
    info->minGainDb = MinGainDb; info->maxGainDb = MaxGainDb;
    info->curGainDb = MinGainDb + (int32_t)((int64_t)(MaxGainDb - MinGainDb) * volume / MaxVolume);
    return Leave(XOK, __func__);
}

EXPORT XRC Xmsl_SetAudioVolume(void *h, BOOL32 input, uint32_t port, uint32_t volume)
{
    Enter();
    XRC rc = AudioPort(h, input, port);
    if (rc == XOK && volume > MaxVolume) rc = XBAD_PARAM;
    if (rc == XOK) board.volume[input != 0][port] = volume;
    return Leave(rc, __func__);
}

EXPORT XRC Xmsl_MuteAudio(void *h, BOOL32 input, uint32_t port, BOOL32 mute)
{
    Enter();
    XRC rc = AudioPort(h, input, port);
    if (rc == XOK) board.muted[input != 0][port] = mute != 0;
    return Leave(rc, __func__);
}

EXPORT XRC Xmsl_GetXWindowScreenSize(uint32_t display, uint32_t screen, Size *size)
{
    if (display >= 4 || screen >= 4 || !size) return XBAD_PARAM;
    Enter();
    *size = board.screen[display][screen];
    return Leave(size->w ? XOK : XDEVICE_NOT_PRESENT, __func__);
}

EXPORT XRC Xmsl_SetXWindowScreenSize(uint32_t display, uint32_t screen, Size *size)
{
    if (display >= 4 || screen >= 4 || !size || !size->w || !size->h) return XBAD_PARAM;
    Enter();
    board.screen[display][screen] = *size;
    return Leave(XOK, __func__);
}

/* ---- Pictures ------------------------------------------------------------------------------------- */

static uint32_t Be32(const uint8_t *p) { return (uint32_t)p[0] << 24 | p[1] << 16 | p[2] << 8 | p[3]; }

static XRC ReadFile(const char *path, uint8_t **data, size_t *length)
{
    FILE *f = path ? fopen(path, "rb") : NULL;
    if (!f) return XINVALID_FILE_PATH;
    fseek(f, 0, SEEK_END);
    long n = ftell(f);
    fseek(f, 0, SEEK_SET);
    *data = n > 0 ? malloc((size_t)n) : NULL;
    *length = *data ? fread(*data, 1, (size_t)n, f) : 0;
    fclose(f);
    return *length ? XOK : XINVALID_FILE_FORMAT;
}

/* Width and height from a PNG, JPEG or BMP header. */
static XRC PictureSize(const uint8_t *d, size_t n, Size *size)
{
    if (n >= 24 && !memcmp(d, "\x89PNG\r\n\x1a\n", 8) && !memcmp(d + 12, "IHDR", 4)) {
        size->w = Be32(d + 16); size->h = Be32(d + 20);
        return XOK;
    }
    if (n >= 26 && d[0] == 'B' && d[1] == 'M') {
        int32_t w, h;
        memcpy(&w, d + 18, 4); memcpy(&h, d + 22, 4);
        size->w = (uint32_t)w; size->h = (uint32_t)(h < 0 ? -h : h);
        return XOK;
    }
    if (n >= 4 && d[0] == 0xFF && d[1] == 0xD8) {
        for (size_t i = 2; i + 9 < n;) {
            if (d[i] != 0xFF) break;
            uint8_t marker = d[i + 1];
            uint32_t len = (uint32_t)d[i + 2] << 8 | d[i + 3];
            if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC) {
                size->h = (uint32_t)d[i + 5] << 8 | d[i + 6];
                size->w = (uint32_t)d[i + 7] << 8 | d[i + 8];
                return XOK;
            }
            i += 2 + len;
        }
    }
    return XINVALID_FILE_FORMAT;
}

static int Paeth(int a, int b, int c)
{
    int p = a + b - c, pa = abs(p - a), pb = abs(p - b), pc = abs(p - c);
    return pa <= pb && pa <= pc ? a : pb <= pc ? b : c;
}

/* Decodes an 8-bit, non-interlaced grey, RGB or RGBA PNG (with or without alpha) into ARGB. */
static XRC DecodePng(const uint8_t *d, size_t n, uint32_t **pixels, Size *size)
{
    if (PictureSize(d, n, size) != XOK || memcmp(d, "\x89PNG", 4)) return XINVALID_FILE_FORMAT;
    uint8_t depth = d[24], color = d[25], interlace = d[28];
    int channels = color == 0 ? 1 : color == 2 ? 3 : color == 4 ? 2 : color == 6 ? 4 : 0;
    if (depth != 8 || !channels || interlace || !size->w || !size->h || size->w > 16384 || size->h > 16384)
        return XINVALID_FILE_FORMAT;
    size_t idatLength = 0;
    uint8_t *idat = NULL;
    for (size_t i = 8; i + 12 <= n;) {
        uint32_t len = Be32(d + i);
        if (i + 12 + len > n) break;
        if (!memcmp(d + i + 4, "IDAT", 4)) {
            uint8_t *grown = realloc(idat, idatLength + len);
            if (!grown) { free(idat); return XNOT_ENOUGH_MEMORY; }
            idat = grown;
            memcpy(idat + idatLength, d + i + 8, len);
            idatLength += len;
        }
        i += 12 + len;
    }
    size_t stride = (size_t)size->w * channels;
    uLongf rawLength = (uLongf)((stride + 1) * size->h);
    uint8_t *raw = malloc(rawLength);
    *pixels = malloc((size_t)size->w * size->h * 4);
    if (!raw || !*pixels || !idat || uncompress(raw, &rawLength, idat, idatLength) != Z_OK ||
        rawLength != (stride + 1) * size->h) {
        free(idat); free(raw); free(*pixels); *pixels = NULL;
        return XINVALID_FILE_FORMAT;
    }
    free(idat);
    for (uint32_t y = 0; y < size->h; y++) {
        uint8_t *row = raw + y * (stride + 1) + 1, *up = y ? row - (stride + 1) : NULL, filter = row[-1];
        for (size_t x = 0; x < stride; x++) {
            int a = x >= (size_t)channels ? row[x - channels] : 0, b = up ? up[x] : 0;
            int c = up && x >= (size_t)channels ? up[x - channels] : 0;
            row[x] += filter == 1 ? a : filter == 2 ? b : filter == 3 ? (a + b) / 2 : filter == 4 ? Paeth(a, b, c) : 0;
        }
        for (uint32_t x = 0; x < size->w; x++) {
            uint8_t *p = row + x * channels;
            uint32_t r = p[0], g = channels >= 3 ? p[1] : p[0], b = channels >= 3 ? p[2] : p[0];
            uint32_t alpha = channels == 4 ? p[3] : channels == 2 ? p[1] : 255;
            (*pixels)[(size_t)y * size->w + x] = alpha << 24 | r << 16 | g << 8 | b;
        }
    }
    free(raw);
    return XOK;
}

static void PngChunk(FILE *f, const char *type, const uint8_t *data, uint32_t length)
{
    uint8_t be[4] = { length >> 24, length >> 16, length >> 8, length };
    fwrite(be, 1, 4, f);
    fwrite(type, 1, 4, f);
    if (length) fwrite(data, 1, length, f);
    uLong crc = crc32(crc32(0, (const Bytef *)type, 4), data, length);
    uint8_t crcBe[4] = { crc >> 24, crc >> 16, crc >> 8, crc };
    fwrite(crcBe, 1, 4, f);
}

/* Writes ARGB pixels as an 8-bit RGBA PNG. */
static XRC WritePng(const char *path, const uint32_t *pixels, Size size)
{
    size_t stride = (size_t)size.w * 4 + 1;
    uint8_t *raw = malloc(stride * size.h);
    uLongf packedLength = compressBound(stride * size.h);
    uint8_t *packed = malloc(packedLength);
    if (!raw || !packed) { free(raw); free(packed); return XNOT_ENOUGH_MEMORY; }
    for (uint32_t y = 0; y < size.h; y++) {
        uint8_t *row = raw + y * stride;
        row[0] = 0;
        for (uint32_t x = 0; x < size.w; x++) {
            uint32_t p = pixels ? pixels[(size_t)y * size.w + x] : 0xFF000000u;
            row[1 + x * 4] = p >> 16; row[2 + x * 4] = p >> 8; row[3 + x * 4] = p; row[4 + x * 4] = p >> 24;
        }
    }
    XRC rc = compress2(packed, &packedLength, raw, stride * size.h, 6) == Z_OK ? XOK : XFAIL;
    FILE *f = rc == XOK ? fopen(path, "wb") : NULL;
    if (rc == XOK && !f) rc = XINVALID_FILE_PATH;
    if (f) {
        uint8_t ihdr[13] = { size.w >> 24, size.w >> 16, size.w >> 8, size.w,
                             size.h >> 24, size.h >> 16, size.h >> 8, size.h, 8, 6, 0, 0, 0 };
        fwrite("\x89PNG\r\n\x1a\n", 1, 8, f);
        PngChunk(f, "IHDR", ihdr, 13);
        PngChunk(f, "IDAT", packed, (uint32_t)packedLength);
        PngChunk(f, "IEND", NULL, 0);
        if (fclose(f) != 0) rc = XFAIL;
    }
    free(raw);
    free(packed);
    return rc;
}

/* Writes ARGB pixels (black when there are none) as a JPEG file. */
static XRC WriteJpeg(const char *path, const uint32_t *pixels, Size size)
{
    uint8_t *row = malloc((size_t)size.w * 3);
    FILE *f = row ? fopen(path, "wb") : NULL;
    if (!f) { free(row); return row ? XINVALID_FILE_PATH : XNOT_ENOUGH_MEMORY; }
    struct jpeg_compress_struct c;
    struct jpeg_error_mgr error;
    c.err = jpeg_std_error(&error);
    jpeg_create_compress(&c);
    jpeg_stdio_dest(&c, f);
    c.image_width = size.w; c.image_height = size.h;
    c.input_components = 3; c.in_color_space = JCS_RGB;
    jpeg_set_defaults(&c);
    jpeg_set_quality(&c, 85, TRUE);
    jpeg_start_compress(&c, TRUE);
    while (c.next_scanline < c.image_height) {
        for (uint32_t x = 0; x < size.w; x++) {
            uint32_t p = pixels ? pixels[(size_t)c.next_scanline * size.w + x] : 0xFF000000u;
            row[x * 3] = p >> 16; row[x * 3 + 1] = p >> 8; row[x * 3 + 2] = p;
        }
        JSAMPROW rows[1] = { row };
        jpeg_write_scanlines(&c, rows, 1);
    }
    jpeg_finish_compress(&c);
    jpeg_destroy_compress(&c);
    free(row);
    return fclose(f) == 0 ? XOK : XFAIL;
}

EXPORT XRC Xmsl_GetPictureFileSize(const char *path, Size *size)
{
    uint8_t *data = NULL;
    size_t length = 0;
    if (!size) return XBAD_PARAM;
    XRC rc = ReadFile(path, &data, &length);
    if (rc == XOK) rc = PictureSize(data, length, size);
    free(data);
    return rc;
}

/* ---- Files read ---------------------------------------------------------------------------------- */

static uint64_t Be64(const uint8_t *p) { return (uint64_t)Be32(p) << 32 | Be32(p + 4); }

/* Length of an MP4 (ISO media) file from the movie header in its moov box; 0 when it has none. */
static uint64_t Mp4DurationUsec(const char *path)
{
    FILE *f = fopen(path, "rb");
    if (!f) return 0;
    uint64_t duration = 0;
    fseek(f, 0, SEEK_END);
    long limit = ftell(f), pos = 0;
    while (pos + 8 <= limit) {
        uint8_t h[16], b[32];
        fseek(f, pos, SEEK_SET);
        if (fread(h, 1, 8, f) != 8) break;
        uint64_t size = Be32(h);
        long headerLength = 8;
        if (size == 1) {
            if (fread(h + 8, 1, 8, f) != 8) break;
            size = Be64(h + 8);
            headerLength = 16;
        } else if (size == 0) {
            size = (uint64_t)(limit - pos);
        }
        if (size < (uint64_t)headerLength || size > (uint64_t)(limit - pos)) break;
        if (!memcmp(h + 4, "moov", 4)) {           /* look inside it */
            limit = pos + (long)size;
            pos += headerLength;
            continue;
        }
        if (!memcmp(h + 4, "mvhd", 4)) {
            size_t n = fread(b, 1, sizeof(b), f);
            uint64_t timescale = 0, units = 0;
            if (b[0] == 1 && n >= 32) { timescale = Be32(b + 20); units = Be64(b + 24); }
            else if (b[0] == 0 && n >= 20) { timescale = Be32(b + 12); units = Be32(b + 16); }
            if (timescale) duration = units * 1000000u / timescale;
            break;
        }
        pos += (long)size;
    }
    fclose(f);
    return duration;
}

typedef struct { Session *session; int32_t eventId; uint64_t module; } PendingEvent;

/*
 * The board's clock: every 10 ms, a file read without loop that has played its length stops, and
 * its session hears of it. Callbacks are made out of the lock.
 */
static void *Clock(void *unused)
{
    (void)unused;
    for (;;) {
        usleep(10000);
        PendingEvent events[64];
        int n = 0;
        Enter();
        for (Module *m = modules; m && n < 64; m = m->next) {
            if (m->type != M_READ_FILE || !m->started || m->p.readFile.loop || !m->durationUsec ||
                RunningUsec(m) < m->durationUsec)
                continue;
            m->runUsec = RunningUsec(m);
            m->started = 0; m->paused = 0;
            if (m->session->callback)
                events[n++] = (PendingEvent){ m->session, EVENT_STOPPED_ON_EOS, (uint64_t)(uintptr_t)m };
        }
        pthread_mutex_unlock(&lock);
        for (int i = 0; i < n; i++) {
            uint64_t module = events[i].module;         /* Xmsl_StoppedOnEosEvent */
            events[i].session->callback(events[i].session, events[i].eventId, &module, events[i].session->userData);
        }
    }
    return NULL;
}

static void StartClock(void)
{
    pthread_t thread;
    if (pthread_create(&thread, NULL, Clock, NULL) == 0) pthread_detach(thread);
}

/* ---- Modules -------------------------------------------------------------------------------------- */

static size_t ParamSize(int type)
{
    switch (type) {
    case M_DRAWING: return sizeof(DrawingParam);
    case M_COMPOSITOR: return sizeof(CompositorParam);
    case M_DISPLAY: return sizeof(DisplayParam);
    case M_AUDIO_PLAYBACK: return sizeof(AudioPortParam);
    case M_AUDIO_CAPTURE: return sizeof(AudioCaptureParam);
    case M_READ_FILE: return sizeof(ReadFileParam);
    case M_EXTERNAL: return sizeof(ExternalParam);
    case M_XDISPLAY: return sizeof(XDisplayParam);
    case M_NET_CLIENT: case M_NET_SERVER: case M_WRITE_FILE: case M_XWINDOW: return sizeof(ModuleHdr);
    default: return 0;
    }
}

EXPORT XRC Xmsl_CreateModule(void *h, const ModuleHdr *param, void **module)
{
    Enter();
    Session *s = FindSession(h);
    if (!s || !param || !module) return Leave(XBAD_PARAM, __func__);
    size_t size = ParamSize(param->type);
    if (!size) return Leave(XNOT_SUPPORTED, __func__);
    Module *m = calloc(1, sizeof(Module));
    if (!m) return Leave(XNOT_ENOUGH_MEMORY, __func__);
    memcpy(&m->p, param, size);
    m->session = s;
    m->type = param->type;
    XRC rc = XOK;
    switch (m->type) {
    case M_DRAWING: {
        DrawingParam *d = &m->p.drawing;
        if (!d->size.w || !d->size.h || d->size.w > 8192 || d->size.h > 8192 || !d->rate.num || !d->rate.den) {
            rc = XBAD_PARAM;
            break;
        }
        m->canvas = calloc((size_t)d->size.w * d->size.h, 4);
        m->frame = calloc((size_t)d->size.w * d->size.h, 4);
        if (!m->canvas || !m->frame) rc = XNOT_ENOUGH_MEMORY;
        break;
    }
    case M_COMPOSITOR:
        if (!m->p.compositor.size.w || !m->p.compositor.size.h || !m->p.compositor.rate.den) rc = XBAD_PARAM;
        break;
    case M_DISPLAY:
        if (m->p.display.port >= VOUT_COUNT || board.display[m->p.display.port]) rc = XOUTPUT_PORT_NA;
        else board.display[m->p.display.port] = m;
        break;
    case M_AUDIO_PLAYBACK:
        if (m->p.audio.port >= AOUT_COUNT) rc = XOUTPUT_PORT_NA;
        break;
    case M_AUDIO_CAPTURE:
        if (m->p.capture.port >= AIN_COUNT) rc = XINPUT_PORT_NA;
        break;
    case M_READ_FILE:
        m->p.readFile.path[sizeof(m->p.readFile.path) - 1] = 0;
        if (access(m->p.readFile.path, R_OK) != 0) rc = XINVALID_FILE_PATH;
        else m->durationUsec = Mp4DurationUsec(m->p.readFile.path);
        break;
    }
    if (rc != XOK) {
        free(m->canvas); free(m->frame); free(m);
        return Leave(rc, __func__);
    }
    m->next = modules; modules = m;
    *module = m;
    return Leave(XOK, __func__);
}

EXPORT XRC Xmsl_DestroyModule(void *h)
{
    Enter();
    Module *m = FindModule(h);
    if (!m) return Leave(XMODULE_INVALID, __func__);
    FreeModule(m);
    return Leave(XOK, __func__);
}

EXPORT XRC Xmsl_SetModuleParamEx(void *h, const int32_t *paramEx)
{
    Enter();
    Module *m = FindModule(h);
    if (!m) return Leave(XMODULE_INVALID, __func__);
    if (!paramEx || *paramEx != m->type) return Leave(XBAD_PARAM, __func__);
    m->exSet = 1;
    return Leave(XOK, __func__);
}

EXPORT XRC Xmsl_StartSource(void *h)
{
    Enter();
    Module *m = FindModule(h);
    if (!m) return Leave(XMODULE_INVALID, __func__);
    if (!IsSource(m->type)) return Leave(XINVALID_OPERATION, __func__);
    if (m->started) return Leave(XINVALID_MODULE_STATE, __func__);
    m->started = 1; m->paused = 0; m->runUsec = 0; m->runStart = NowUsec();
    for (Link *l = links; l; l = l->next) if (l->src == m) l->baseFrames = 0;
    SendFirstFrameEvents();
    return Leave(XOK, __func__);
}

EXPORT XRC Xmsl_StopSource(void *h)
{
    Enter();
    Module *m = FindModule(h);
    if (!m) return Leave(XMODULE_INVALID, __func__);
    if (!IsSource(m->type)) return Leave(XINVALID_OPERATION, __func__);
    if (!m->started) return Leave(XINVALID_MODULE_STATE, __func__);
    m->started = 0; m->paused = 0; m->runUsec = 0;
    for (Link *l = links; l; l = l->next) if (l->src == m) { l->baseFrames = 0; l->firstFrameSent = 0; }
    return Leave(XOK, __func__);
}

EXPORT XRC Xmsl_PauseModule(void *h, BOOL32 pause)
{
    Enter();
    Module *m = FindModule(h);
    if (!m) return Leave(XMODULE_INVALID, __func__);
    if (!IsSource(m->type)) return Leave(XINVALID_OPERATION, __func__);
    if (!m->started) return Leave(pause ? XINVALID_MODULE_STATE : XOK, __func__);   /* nothing to resume */
    if (pause && !m->paused) { m->runUsec += NowUsec() - m->runStart; m->paused = 1; }
    else if (!pause && m->paused) { m->runStart = NowUsec(); m->paused = 0; }
    return Leave(XOK, __func__);
}

EXPORT XRC Xmsl_GetModuleStats(void *h, ModuleStats *stats)
{
    Enter();
    Module *m = FindModule(h);
    if (!m) return Leave(XMODULE_INVALID, __func__);
    if (!stats) return Leave(XBAD_PARAM, __func__);
    FillStats(m, HasVideo(m->type) ? MEDIA_VIDEO : MEDIA_AUDIO, stats);
    return Leave(XOK, __func__);
}

EXPORT XRC Xmsl_GetModuleStatsEx(void *h, ModuleStats *video, ModuleStats *audio)
{
    Enter();
    Module *m = FindModule(h);
    if (!m) return Leave(XMODULE_INVALID, __func__);
    if (!video || !audio) return Leave(XBAD_PARAM, __func__);
    FillStats(m, MEDIA_VIDEO, video);
    FillStats(m, MEDIA_AUDIO, audio);
    return Leave(XOK, __func__);
}

EXPORT XRC Xmsl_GetVideoFrameInfo(void *h, Size *size, FrameRate *rate, int32_t *pixFmt)
{
    Enter();
    Module *m = FindModule(h);
    if (!m) return Leave(XMODULE_INVALID, __func__);
    if (!HasVideo(m->type)) return Leave(XINVALID_OPERATION, __func__);
    if (!size || !rate || !pixFmt) return Leave(XBAD_PARAM, __func__);
    VideoFormat(m, size, rate, pixFmt);
    return Leave(XOK, __func__);
}

static XRC DisplayModule(void *h, Module **m)
{
    *m = FindModule(h);
    return !*m ? XMODULE_INVALID : (*m)->type != M_DISPLAY ? XINVALID_OPERATION : XOK;
}

EXPORT XRC Xmsl_GetDisplayVideoParameters(void *h, VideoParameters *params)
{
    Enter();
    Module *m;
    XRC rc = DisplayModule(h, &m);
    if (rc == XOK && !params) rc = XBAD_PARAM;
    if (rc == XOK) *params = m->p.display.forceVideoParams ? m->p.display.videoParams : MonitorModes[0];
    return Leave(rc, __func__);
}

EXPORT XRC Xmsl_EnumDisplayVideoParameters(void *h, uint32_t index, VideoParameters *params)
{
    Enter();
    Module *m;
    XRC rc = DisplayModule(h, &m);
    if (rc == XOK && !params) rc = XBAD_PARAM;
    /* Only the monitor on output 0 reports its modes. */
    if (rc == XOK && (m->p.display.port != 0 || index >= MONITOR_MODE_COUNT)) rc = XENUMERATION_ENDED;
    if (rc == XOK) *params = MonitorModes[index];
    return Leave(rc, __func__);
}

EXPORT XRC Xmsl_GetAudioParameters(void *h, AudioParameters *params)
{
    Enter();
    Module *m = FindModule(h);
    if (!m) return Leave(XMODULE_INVALID, __func__);
    if (!HasAudio(m->type)) return Leave(XINVALID_OPERATION, __func__);
    if (!params) return Leave(XBAD_PARAM, __func__);
    uint32_t rate = 48000;
    if (m->type == M_AUDIO_CAPTURE)
        rate = m->p.capture.format == AUDIO_16BIT_STEREO_44100 ? 44100 : m->p.capture.format == AUDIO_16BIT_STEREO_32000 ? 32000 : 48000;
    *params = (AudioParameters){ rate, 16, 2, m->type == M_AUDIO_CAPTURE || m->type == M_AUDIO_PLAYBACK };
    return Leave(XOK, __func__);
}

/* A null buffer turns the histogram off. The levels are those of silence: no audio is decoded. */
EXPORT XRC Xmsl_GetAudioDecoderHistogram(void *h, uint8_t *levels)
{
    Enter();
    Module *m = FindModule(h);
    if (!m) return Leave(XMODULE_INVALID, __func__);
    if (!IsDecoder(m->type)) return Leave(XINVALID_OPERATION, __func__);
    m->histogramOn = levels != NULL;
    if (levels) memset(levels, 0, 100);
    return Leave(XOK, __func__);
}

static XRC ContentInfo(void *h, int type, VideoContentInfo *video, AudioContentInfo *audio, const char *call)
{
    Enter();
    Module *m = FindModule(h);
    if (!m) return Leave(XMODULE_INVALID, call);
    if (m->type != type) return Leave(XINVALID_OPERATION, call);
    if (!video || !audio) return Leave(XBAD_PARAM, call);
    Size size; FrameRate rate; int32_t pixFmt;
    VideoFormat(m, &size, &rate, &pixFmt);
    video->activeParams = 1 | 2 | 4;        /* present, mode, pixel format */
    video->present = 1;
    video->mode = (VideoMode){ size, rate, 0 };
    video->pixFmt = pixFmt;
    video->encrypted = 0; video->lowLatency = 0;
    audio->activeParams = 1 | 2;            /* present, parameters */
    audio->present = 1;
    audio->params = (AudioParameters){ 48000, 16, 2, 0 };
    audio->aacProfile = 0; audio->encrypted = 0;
    return Leave(XOK, call);
}

EXPORT XRC Xmsl_GetNetClientContentInfo(void *h, VideoContentInfo *video, AudioContentInfo *audio)
{
    return ContentInfo(h, M_NET_CLIENT, video, audio, __func__);
}

EXPORT XRC Xmsl_GetFileReadContentInfo(void *h, VideoContentInfo *video, AudioContentInfo *audio)
{
    return ContentInfo(h, M_READ_FILE, video, audio, __func__);
}

/* The module whose frames an output module receives over its first video link. */
static Module *VideoSourceOf(Module *m)
{
    for (Link *l = links; l; l = l->next) if (l->dst == m && l->media == MEDIA_VIDEO) return l->src;
    return NULL;
}

/*
 * Writes the next frame the module gives out (or, for an output module, receives) as a PNG. Drawn
 * frames hold what was flushed; a compositor gives its background; decoded video, which the
 * stand-in does not decode, is black.
 */
EXPORT XRC Xmsl_WriteNextFrameToImageFile(void *h, const char *path, int32_t format, BOOL32 waitForData)
{
    Enter();
    Module *m = FindModule(h);
    if (!m) return Leave(XMODULE_INVALID, __func__);
    if (!path || !*path) return Leave(XINVALID_FILE_PATH, __func__);
    if (format != IMGFMT_PNG && format != IMGFMT_JPEG) return Leave(XNOT_SUPPORTED, __func__);
    if (!HasVideo(m->type)) return Leave(XINVALID_OPERATION, __func__);
    ModuleStats stats;
    FillStats(m, MEDIA_VIDEO, &stats);
    uint64_t seen = stats.bufferCount;
    /* The next frame: wait for one more to arrive, up to five seconds, or take the last one. */
    for (int waited = 0; waitForData && waited < 5000; waited += 2) {
        FillStats(m, MEDIA_VIDEO, &stats);
        if (stats.bufferCount > seen) break;
        pthread_mutex_unlock(&lock);
        usleep(2000);
        pthread_mutex_lock(&lock);
        if (!FindModule(h)) return Leave(XMODULE_INVALID, __func__);
    }
    if (!stats.bufferCount) return Leave(XNO_VIDEO_SIGNAL, __func__);
    Module *producer = IsSource(m->type) || m->type == M_COMPOSITOR ? m : VideoSourceOf(m);
    while (producer && producer->type == M_DISPLAY) producer = VideoSourceOf(producer);
    if (!producer) return Leave(XNO_VIDEO_SIGNAL, __func__);
    /* An external module of its own frame size gives its frames at that size. */
    Size size; FrameRate rate; int32_t pixFmt;
    VideoFormat(m->type == M_EXTERNAL ? m : producer, &size, &rate, &pixFmt);
    uint32_t *pixels = NULL;
    if (producer->type == M_DRAWING) pixels = producer->frame;
    else if (producer->type == M_COMPOSITOR) {
        Argb c = producer->p.compositor.bkColor;
        pixels = malloc((size_t)size.w * size.h * 4);
        if (!pixels) return Leave(XNOT_ENOUGH_MEMORY, __func__);
        for (size_t i = 0; i < (size_t)size.w * size.h; i++)
            pixels[i] = 0xFF000000u | (uint32_t)c.r << 16 | (uint32_t)c.g << 8 | c.b;
    }
    if (producer->type == M_DRAWING && (size.w != producer->p.drawing.size.w || size.h != producer->p.drawing.size.h))
        pixels = NULL;                          /* not scaled: black at the external module's size */
    XRC rc = format == IMGFMT_JPEG ? WriteJpeg(path, pixels, size) : WritePng(path, pixels, size);
    if (pixels && pixels != producer->frame) free(pixels);
    return Leave(rc, __func__);
}

/* ---- Links ---------------------------------------------------------------------------------------- */

EXPORT XRC Xmsl_ConnectModules(void *hSrc, void *hDst, uint32_t port, const int32_t *linkParam, void **link)
{
    Enter();
    Module *src = FindModule(hSrc), *dst = FindModule(hDst);
    if (!src || !dst) return Leave(XMODULE_INVALID, __func__);
    if (!linkParam || !link || src == dst) return Leave(XBAD_PARAM, __func__);
    if (src->session != dst->session) return Leave(XMODULES_NOT_SAME_SESSION, __func__);
    int media = *linkParam;
    int (*carries)(int) = media == MEDIA_VIDEO ? HasVideo : HasAudio;
    if ((media != MEDIA_VIDEO && media != MEDIA_AUDIO) || !carries(src->type) || !carries(dst->type) ||
        !CanBeLinkSource(src->type) || !CanBeLinkDestination(dst->type))
        return Leave(XINVALID_MODULE_CONNECTION, __func__);
    int inputs = 0;
    for (Link *l = links; l; l = l->next) {
        if (l->dst == dst && l->media == media && l->port == port) return Leave(XINVALID_MODULE_CONNECTION, __func__);
        if (l->dst == dst) inputs++;
    }
    if (inputs >= MAX_LINKS_PER_MODULE) return Leave(XINVALID_MODULE_CONNECTION, __func__);
    Link *l = calloc(1, sizeof(Link));
    if (!l) return Leave(XNOT_ENOUGH_MEMORY, __func__);
    l->src = src; l->dst = dst; l->port = port; l->media = media;
    l->baseFrames = FramesOut(src, media);
    if (l->baseFrames) l->baseFrames--;        /* the frame on the source now reaches the port */
    l->next = links; links = l;
    *link = l;
    SendFirstFrameEvents();
    return Leave(XOK, __func__);
}

EXPORT XRC Xmsl_DisconnectModules(void *h)
{
    Enter();
    Link *l = FindLink(h);
    if (!l) return Leave(XBAD_PARAM, __func__);
    for (Link **pl = &links; *pl; pl = &(*pl)->next) if (*pl == l) { *pl = l->next; break; }
    free(l);
    return Leave(XOK, __func__);
}

/* ---- Drawing -------------------------------------------------------------------------------------- */

static XRC DrawingModule(void *h, Module **m)
{
    *m = FindModule(h);
    return !*m ? XMODULE_INVALID : (*m)->type != M_DRAWING ? XINVALID_OPERATION : XOK;
}

/* rect clipped to the frame and, when given, to clip; false when nothing is left. */
static int ClipRect(Module *m, Rect rect, const Rect *clip, int32_t *x0, int32_t *y0, int32_t *x1, int32_t *y1)
{
    *x0 = rect.pos.x > 0 ? rect.pos.x : 0;
    *y0 = rect.pos.y > 0 ? rect.pos.y : 0;
    int64_t right = (int64_t)rect.pos.x + rect.size.w, bottom = (int64_t)rect.pos.y + rect.size.h;
    *x1 = right < (int64_t)m->p.drawing.size.w ? (int32_t)right : (int32_t)m->p.drawing.size.w;
    *y1 = bottom < (int64_t)m->p.drawing.size.h ? (int32_t)bottom : (int32_t)m->p.drawing.size.h;
    if (clip) {
        if (clip->pos.x > *x0) *x0 = clip->pos.x;
        if (clip->pos.y > *y0) *y0 = clip->pos.y;
        if ((int64_t)clip->pos.x + clip->size.w < *x1) *x1 = clip->pos.x + (int32_t)clip->size.w;
        if ((int64_t)clip->pos.y + clip->size.h < *y1) *y1 = clip->pos.y + (int32_t)clip->size.h;
    }
    return *x0 < *x1 && *y0 < *y1;
}

static uint32_t Blend(uint32_t dst, uint32_t src)
{
    uint32_t a = src >> 24, out = 0xFF000000u & (dst | src);
    for (int shift = 0; shift < 24; shift += 8) {
        uint32_t s = (src >> shift) & 0xFF, d = (dst >> shift) & 0xFF;
        out |= ((s * a + d * (255 - a)) / 255) << shift;
    }
    return out;
}

static void FillRect(Module *m, Rect rect, const Rect *clip, uint32_t color, int blend)
{
    int32_t x0, y0, x1, y1;
    if (!ClipRect(m, rect, clip, &x0, &y0, &x1, &y1)) return;
    for (int32_t y = y0; y < y1; y++)
        for (int32_t x = x0; x < x1; x++) {
            uint32_t *p = &m->canvas[(size_t)y * m->p.drawing.size.w + x];
            *p = blend ? Blend(*p, color) : color;
        }
}

static uint32_t ArgbValue(const Argb *c) { return (uint32_t)c->a << 24 | (uint32_t)c->r << 16 | (uint32_t)c->g << 8 | c->b; }

EXPORT XRC Xmsl_DrawSolidRectangle(void *h, const Rect *rect, const Argb *color)
{
    Enter();
    Module *m;
    XRC rc = DrawingModule(h, &m);
    if (rc == XOK && (!rect || !color)) rc = XBAD_PARAM;
    if (rc == XOK) FillRect(m, *rect, NULL, ArgbValue(color), 0);
    return Leave(rc, __func__);
}

/*
 * Text uses a block font: every character takes an advance of 11/16 of the font height, and
 * every visible one is drawn as a block inside its cell. The text box is as high as the font,
 * with its baseline at 7/8 of the height.
 */
static uint32_t Advance(uint32_t fontHeight) { return (fontHeight * 11 + 8) / 16; }

static uint32_t CharCount(const char *text)
{
    uint32_t n = 0;
    for (const unsigned char *c = (const unsigned char *)text; *c; c++) if ((*c & 0xC0) != 0x80) n++;
    return n;
}

EXPORT XRC Xmsl_GetTextSize(void *h, const char *text, uint32_t fontHeight, Size *size, Pos *origin, Pos *advance)
{
    Enter();
    Module *m;
    XRC rc = DrawingModule(h, &m);
    if (rc == XOK && (!text || !fontHeight || !size || !origin || !advance)) rc = XBAD_PARAM;
    if (rc != XOK) return Leave(rc, __func__);
    uint32_t width = CharCount(text) * Advance(fontHeight);
    *size = (Size){ width, fontHeight };
    *origin = (Pos){ 0, (int32_t)(fontHeight * 7 / 8) };
    *advance = (Pos){ (int32_t)width, 0 };
    return Leave(XOK, __func__);
}

EXPORT XRC Xmsl_DrawText(void *h, const char *text, uint32_t fontHeight, const Pos *pos, const Argb *color,
                         const Rect *clip, BOOL32 transparency)
{
    Enter();
    Module *m;
    XRC rc = DrawingModule(h, &m);
    if (rc == XOK && (!text || !fontHeight || !pos || !color)) rc = XBAD_PARAM;
    if (rc != XOK) return Leave(rc, __func__);
    uint32_t advance = Advance(fontHeight), i = 0;
    for (const unsigned char *c = (const unsigned char *)text; *c; c++) {
        if ((*c & 0xC0) == 0x80) continue;
        if (*c != ' ' && *c != '\t') {
            Rect glyph = { { pos->x + (int32_t)(i * advance + advance / 8), pos->y + (int32_t)(fontHeight / 8) },
                           { advance * 3 / 4, fontHeight * 3 / 4 } };
            FillRect(m, glyph, clip, ArgbValue(color), transparency);
        }
        i++;
    }
    return Leave(XOK, __func__);
}

EXPORT XRC Xmsl_DrawRegionCopy(void *h, const Rect *srcRect, const Pos *dstPos)
{
    Enter();
    Module *m;
    XRC rc = DrawingModule(h, &m);
    if (rc == XOK && (!srcRect || !dstPos)) rc = XBAD_PARAM;
    if (rc != XOK) return Leave(rc, __func__);
    int32_t x0, y0, x1, y1;
    if (ClipRect(m, *srcRect, NULL, &x0, &y0, &x1, &y1)) {
        uint32_t w = m->p.drawing.size.w, cw = (uint32_t)(x1 - x0), ch = (uint32_t)(y1 - y0);
        uint32_t *copy = malloc((size_t)cw * ch * 4);
        if (!copy) return Leave(XNOT_ENOUGH_MEMORY, __func__);
        for (uint32_t y = 0; y < ch; y++) memcpy(copy + (size_t)y * cw, m->canvas + (size_t)(y0 + y) * w + x0, cw * 4);
        int32_t dx = dstPos->x + (x0 - srcRect->pos.x), dy = dstPos->y + (y0 - srcRect->pos.y);
        for (uint32_t y = 0; y < ch; y++)
            for (uint32_t x = 0; x < cw; x++) {
                int64_t tx = (int64_t)dx + x, ty = (int64_t)dy + y;
                if (tx >= 0 && ty >= 0 && tx < (int64_t)w && ty < (int64_t)m->p.drawing.size.h)
                    m->canvas[(size_t)ty * w + (size_t)tx] = copy[(size_t)y * cw + x];
            }
        free(copy);
    }
    return Leave(XOK, __func__);
}

static XRC DrawPicture(void *h, const char *path, const Rect *srcRect, const Rect *dstRect, const Rect *clip,
                       int32_t scale, BOOL32 transparency)
{
    Module *m;
    XRC rc = DrawingModule(h, &m);
    if (rc == XOK && (!dstRect || !clip)) rc = XBAD_PARAM;
    uint8_t *data = NULL;
    size_t length = 0;
    uint32_t *picture = NULL;
    Size size;
    if (rc == XOK) rc = ReadFile(path, &data, &length);
    if (rc == XOK) rc = DecodePng(data, length, &picture, &size);
    free(data);
    if (rc != XOK) return rc;
    Rect src = srcRect ? *srcRect : (Rect){ { 0, 0 }, size };
    if (src.pos.x < 0 || src.pos.y < 0 || !src.size.w || !src.size.h ||
        (uint64_t)src.pos.x + src.size.w > size.w || (uint64_t)src.pos.y + src.size.h > size.h) {
        free(picture);
        return XBAD_PARAM;
    }
    /* Where the source lands: unscaled at the corner or centre, stretched, or scaled keeping its shape. */
    Rect dst = *dstRect;
    if (scale == SCALE_NO_SC_CORNER || scale == SCALE_NO_SC_CENTER) {
        if (scale == SCALE_NO_SC_CENTER) {
            dst.pos.x += ((int32_t)dst.size.w - (int32_t)src.size.w) / 2;
            dst.pos.y += ((int32_t)dst.size.h - (int32_t)src.size.h) / 2;
        }
        dst.size = src.size;
    } else if (scale == SCALE_FIT || scale == SCALE_LETTERBOX) {
        uint64_t wByH = (uint64_t)dstRect->size.w * src.size.h, hByW = (uint64_t)dstRect->size.h * src.size.w;
        if (wByH > hByW) dst.size.w = (uint32_t)(hByW / src.size.h);
        else dst.size.h = (uint32_t)(wByH / src.size.w);
        dst.pos.x += ((int32_t)dstRect->size.w - (int32_t)dst.size.w) / 2;
        dst.pos.y += ((int32_t)dstRect->size.h - (int32_t)dst.size.h) / 2;
    }
    int32_t x0, y0, x1, y1;
    if (dst.size.w && dst.size.h && ClipRect(m, dst, clip, &x0, &y0, &x1, &y1))
        for (int32_t y = y0; y < y1; y++)
            for (int32_t x = x0; x < x1; x++) {
                uint32_t sx = src.pos.x + (uint32_t)((uint64_t)(x - dst.pos.x) * src.size.w / dst.size.w);
                uint32_t sy = src.pos.y + (uint32_t)((uint64_t)(y - dst.pos.y) * src.size.h / dst.size.h);
                uint32_t pixel = picture[(size_t)sy * size.w + sx], *p = &m->canvas[(size_t)y * m->p.drawing.size.w + x];
                *p = transparency ? Blend(*p, pixel) : pixel;
            }
    free(picture);
    return XOK;
}

EXPORT XRC Xmsl_DrawPictureFile(void *h, const char *path, const Rect *srcRect, const Rect *dstRect, const Rect *clip,
                                int32_t scale, BOOL32 transparency)
{
    Enter();
    return Leave(DrawPicture(h, path, srcRect, dstRect, clip, scale, transparency), __func__);
}

/* What was drawn becomes the module's output frame. */
EXPORT XRC Xmsl_FlushDrawing(void *h)
{
    Enter();
    Module *m;
    XRC rc = DrawingModule(h, &m);
    if (rc == XOK) {
        memcpy(m->frame, m->canvas, (size_t)m->p.drawing.size.w * m->p.drawing.size.h * 4);
        m->flushCount++;
    }
    return Leave(rc, __func__);
}

/* ---- Liberatus board layer ------------------------------------------------------------------------ */

static const int BoardHandle = 1;   /* the address of this is the device handle of board 0 */

EXPORT LSTATUS Liberatus_Load(void)
{
    Enter();
    board.loaded = 1;
    Leave(XOK, __func__);
    return LS_OK;
}

EXPORT void *Liberatus_GetDevice(uint32_t device)
{
    return board.loaded && device < Xmsl_GetDeviceCount() ? (void *)&BoardHandle : NULL;
}

EXPORT LSTATUS LBoard_GetBoardInformation(void *h, BoardInfo *info)
{
    if (h != &BoardHandle || !info) return LS_INVALID_PARAM;
    DeviceInfo d;
    Xmsl_GetDeviceInfo(0, &d);
    memset(info, 0, sizeof(*info));
    info->size = sizeof(*info);
    info->devId = d.deviceId; info->vendorId = d.vendorId; info->subSystemId = d.subSystemId;
    info->asicRev = d.asicRev; info->pcbRev = d.pcbRev;
    memcpy(info->productName, d.productName, 64); memcpy(info->serialNumber, d.serialNumber, 64);
    memcpy(info->pcbNumber, d.pcbNumber, 64); memcpy(info->firmwareVersion, d.firmwareVersion, 64);
    info->flags = 1 | 8 | 2048;          /* system processor on board, memory initialized, HDCP capable */
    info->localMemorySize = d.localMemorySize; info->systemMemorySize = d.systemMemorySize;
    info->maxApertureSize = d.maxApertureSize; info->chipCount = d.chipCount;
    info->pinsReleaseDate = 2019u << 16 | 10u << 8 | 5u;
    info->pcieLinkWidth = 4; info->pcieLinkSpeed = 3;
    info->decoderLimit = 4;
    return LS_OK;
}

/* The connectors: four HDMI outputs with their audio, an analog audio output, a microphone input, network. */
static const ConnectorInfo Connectors[] = {
    { sizeof(ConnectorInfo), 42, "HDMI 1", 0x2 | 0x8, 0, 0, 0, 0, 0, 0 },
    { sizeof(ConnectorInfo), 42, "HDMI 2", 0x2 | 0x8, 0, 0, 1, 0, 1, 1 },
    { sizeof(ConnectorInfo), 42, "HDMI 3", 0x2 | 0x8, 0, 0, 2, 0, 2, 2 },
    { sizeof(ConnectorInfo), 42, "HDMI 4", 0x2 | 0x8, 0, 0, 3, 0, 3, 3 },
    { sizeof(ConnectorInfo), 1024, "Line out", 0x8, 0, 0, 0, 0, 4, 0 },
    { sizeof(ConnectorInfo), 1024, "Mic in", 0x4, 0, 0, 0, 0, 0, 0 },
    { sizeof(ConnectorInfo), 1536, "Network", 0, 0, 0, 0, 0, 0, 0 },
};

EXPORT LSTATUS LBoard_GetConnectorCount(void *h, uint32_t *count)
{
    if (h != &BoardHandle || !count) return LS_INVALID_PARAM;
    *count = sizeof(Connectors) / sizeof(Connectors[0]);
    return LS_OK;
}

EXPORT LSTATUS LBoard_GetConnectorInfo(void *h, uint32_t index, ConnectorInfo *info)
{
    if (h != &BoardHandle || !info || index >= sizeof(Connectors) / sizeof(Connectors[0])) return LS_INVALID_PARAM;
    *info = Connectors[index];
    return LS_OK;
}

/* Board settings: each Set call takes a 4-byte value in, each Get call gives it out. */
EXPORT LSTATUS LBoard_CustomCall(void *h, int32_t call, const int32_t *in, uint32_t inSize, int32_t *out, uint32_t outSize)
{
    if (h != &BoardHandle) return LS_INVALID_PARAM;
    int *setting = call == CALL_GET_WOL || call == CALL_SET_WOL ? &board.wakeOnLan
                 : call == CALL_GET_PWR_BUTTON || call == CALL_SET_PWR_BUTTON ? &board.powerButton
                 : call == CALL_GET_AUTO_RESTART || call == CALL_SET_AUTO_RESTART ? &board.autoRestart : NULL;
    if (!setting) return LS_FAIL;
    int isSet = call % 2 == 0;
    if (isSet ? !in || inSize < 4 : !out || outSize < 4) return LS_INVALID_PARAM;
    if (isSet && call == CALL_SET_AUTO_RESTART && (*in < 0 || *in > 2)) return LS_INVALID_PARAM;
    Enter();
    if (isSet) *setting = call == CALL_SET_AUTO_RESTART ? *in : *in != 0;
    else *out = *setting;
    Leave(XOK, __func__);
    return LS_OK;
}

/* Local memory: frame buffers of the video modules, three each, over a low and a high heap. */
EXPORT LSTATUS LDeviceMemory_GetLocalMemoryInfo(void *h, LocalMemoryInfo *info)
{
    if (h != &BoardHandle || !info) return LS_INVALID_PARAM;
    Enter();
    uint64_t used = 0;
    for (Module *m = modules; m; m = m->next)
        if (HasVideo(m->type)) {
            Size size; FrameRate rate; int32_t pixFmt;
            VideoFormat(m, &size, &rate, &pixFmt);
            used += 3ull * size.w * size.h * 4;
        }
    Leave(XOK, __func__);
    uint64_t reserved = 64ull << 20, low = LOCAL_HEAP_SIZE - reserved, high = LOCAL_HEAP_SIZE;
    uint64_t inLow = used < low ? used : low, inHigh = used - inLow < high ? used - inLow : high;
    info->reserved = (HeapUsage){ reserved, reserved, 0 };
    info->low = (HeapUsage){ low, inLow, low - inLow };
    info->high = (HeapUsage){ high, inHigh, high - inHigh };
    info->virt = (HeapUsage){ reserved + low + high, reserved + inLow + inHigh, high - inHigh };
    return LS_OK;
}

EXPORT LSTATUS LH264_GetGlobalInfo(void *h, H264GlobalInfo *info)
{
    if (h != &BoardHandle || !info) return LS_INVALID_PARAM;
    Enter();
    memset(info, 0, sizeof(*info));
    for (Module *m = modules; m; m = m->next)
        if (IsDecoder(m->type) && m->started) info->activeStreamCnt++;
    float usage = (float)SourceLoad(IsDecoder);
    if (usage > 1) usage = 1;
    Leave(XOK, __func__);
    info->eeUsage[0] = info->eeUsage[1] = usage;
    info->tedfUsage[0] = info->tedfUsage[1] = usage;
    info->peUsage[0] = info->peUsage[1] = usage;
    for (int i = 0; i < 8; i++) info->procUsage[i] = usage;
    info->streamCnt[0] = info->activeStreamCnt;
    return LS_OK;
}

/* ---- Front panel (stand-in only) -------------------------------------------------------------------- */

/* Not in the SDK: a press and release of a front-panel button (an Xmsl_UserIoId), as the board reports it. */
EXPORT void JalriTiaStandIn_PressButton(int32_t userIoId)
{
    typedef struct { int32_t userIoId; BOOL32 newState; uint64_t oldStateTimeMsec; } ButtonStateChangedEvent;
    Session *targets[16];
    int n = 0;
    Enter();
    for (Session *s = sessions; s && n < 16; s = s->next) if (s->callback) targets[n++] = s;
    pthread_mutex_unlock(&lock);
    for (int i = 0; i < n; i++) {
        ButtonStateChangedEvent press = { userIoId, 1, 0 }, release = { userIoId, 0, 100 };
        targets[i]->callback(targets[i], EVENT_BUTTON_STATE_CHANGED, &press, targets[i]->userData);
        targets[i]->callback(targets[i], EVENT_BUTTON_STATE_CHANGED, &release, targets[i]->userData);
    }
}
